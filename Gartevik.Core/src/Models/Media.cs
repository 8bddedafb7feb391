using System;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Gartevik.Core.Models
{
    /// <summary>
    /// A photo or video the user took or picked: its bytes, when it was made, its file name and
    /// kind, and an image source to show it.
    /// </summary>
    public class Media
    {
        #region Properties

        public byte[] Data { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public MediaType Type { get; set; }

        /// <summary>
        /// The picture made from Data, for an Image to show; not sent to the server.
        /// </summary>
        [JsonIgnore]
        public ImageSource PictureSource
        {
            get
            {
                var data = Data;
                return data == null ? null : ImageSource.FromStream(() => new MemoryStream(data));
            }
        }

        #endregion

        #region Constructors

        public Media()
        {
        }

        public Media(byte[] data, DateTime date, string title, string description, string fileName, MediaType type)
        {
            Data = data;
            Date = date;
            Title = title;
            Description = description;
            FileName = fileName;
            Type = type;
        }

        #endregion
    }
}
