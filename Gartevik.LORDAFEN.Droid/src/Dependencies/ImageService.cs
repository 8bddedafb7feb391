using Gartevik.MobileConsumer.Services;
using System.IO;
using Android.Graphics;

namespace Gartevik.LORDAFEN.Droid.Dependencies
{
    public class ImageService : IImageService
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            // A bounds-only decode fills OutWidth and OutHeight, from which the sample size is
            // computed.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);
            options.InSampleSize = CalculateInSampleSize(options, (int)width, (int)height);
            options.InJustDecodeBounds = false;

            // The image is decoded at the sample size and then scaled to the exact width and
            // height, so the aspect ratio is not kept.
            var resizedBitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);
            Bitmap resizeImg = Bitmap.CreateScaledBitmap(resizedBitmap, (int)width, (int)height, false);

            // Images are being saved as .jpg, so we're returning the image's data as a byte array here.
            using (var ms = new MemoryStream())
            {
                // Quality 100 is the maximum JPEG quality and gives the largest output.
                resizeImg.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                return ms.ToArray();
            }

        }

        public int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            // The sample size starts at 4, so the smallest value ever returned is 4.
            int inSampleSize = 4;

            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                        && (halfWidth / inSampleSize) > reqWidth)
                {
                    // Doubles while half the image divided by the size still exceeds both targets.
                    // For example, 4000x3000 with a 500x500 target gives 4.
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

    }
}
