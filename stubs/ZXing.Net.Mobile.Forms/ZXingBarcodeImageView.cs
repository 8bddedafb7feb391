// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): only the members Gartevik uses.
using System.IO;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// An Image that shows <see cref="BarcodeValue"/> as a barcode of <see cref="BarcodeFormat"/>,
    /// encoded with ZXing.Net at the size of <see cref="BarcodeOptions"/>. Its Source is a PNG
    /// made from the encoded matrix, and is rebuilt whenever one of the three changes.
    /// </summary>
    public class ZXingBarcodeImageView : Image
    {
        #region Bindable Properties

        /// <summary>Bindable property of <see cref="BarcodeValue"/>.</summary>
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).UpdateBarcode());

        /// <summary>Bindable property of <see cref="BarcodeFormat"/>.</summary>
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE,
            propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).UpdateBarcode());

        /// <summary>Bindable property of <see cref="BarcodeOptions"/>.</summary>
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).UpdateBarcode());

        #endregion

        #region Private Members

        /// <summary>Side in pixels of the picture when no BarcodeOptions give one.</summary>
        private const int DefaultSize = 300;

        #endregion

        #region Public Properties

        /// <summary>The text the barcode holds; null or empty shows no picture.</summary>
        public string BarcodeValue
        {
            get { return (string)GetValue(BarcodeValueProperty); }
            set { SetValue(BarcodeValueProperty, value); }
        }

        /// <summary>The kind of barcode drawn (QR_CODE by default).</summary>
        public BarcodeFormat BarcodeFormat
        {
            get { return (BarcodeFormat)GetValue(BarcodeFormatProperty); }
            set { SetValue(BarcodeFormatProperty, value); }
        }

        /// <summary>
        /// Width, Height (pixels of the picture), Margin (quiet zone) and other hints handed to
        /// the ZXing.Net writer.
        /// </summary>
        public EncodingOptions BarcodeOptions
        {
            get { return (EncodingOptions)GetValue(BarcodeOptionsProperty); }
            set { SetValue(BarcodeOptionsProperty, value); }
        }

        #endregion

        /// <summary>
        /// Encodes the value and sets Source to the PNG of the resulting matrix.
        /// </summary>
        private void UpdateBarcode()
        {
            string value = BarcodeValue;
            if (string.IsNullOrEmpty(value))
            {
                Source = null;
                return;
            }

            EncodingOptions options = BarcodeOptions;
            int width = options != null && options.Width > 0 ? options.Width : DefaultSize;
            int height = options != null && options.Height > 0 ? options.Height : DefaultSize;

            BitMatrix matrix = new MultiFormatWriter().encode(value, BarcodeFormat, width, height, options?.Hints);
            byte[] png = PngEncoder.Encode(matrix);

            Source = ImageSource.FromStream(() => new MemoryStream(png));
        }
    }
}
