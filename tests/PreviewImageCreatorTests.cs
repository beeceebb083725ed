/*
 * Checks that PreviewImageCreator finds a PNG placed after a document's XML text and reads it
 * through its IEND chunk: a 3 by 2 bitmap followed by three stray bytes is read back at its size,
 * while a PNG cut short or one that is missing throws InvalidDataException.
 */
namespace YARFU.Tests
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Xunit;
    using YARFU.Model;

    public class PreviewImageCreatorTests
    {
        [Fact]
        public void Reads_the_embedded_png_through_its_IEND_chunk_and_fails_without_one()
        {
            string file = Path.GetTempFileName();
            try
            {
                var png = new MemoryStream();
                using (var image = new Bitmap(3, 2))
                    image.Save(png, ImageFormat.Png);
                byte[] before = Encoding.UTF8.GetBytes("<Document Format='2024' />");
                File.WriteAllBytes(file, before.Concat(png.ToArray()).Concat(new byte[] { 1, 2, 3 }).ToArray());

                using (Bitmap preview = new PreviewImageCreator().GetCreatedPreviewImageBitmap(file))
                    Assert.Equal(new Size(3, 2), preview.Size);

                // Dropping the last 6 of the 12-byte IEND chunk leaves only its length and "IE",
                // so no complete end marker remains.
                File.WriteAllBytes(file, before.Concat(png.ToArray().Take((int)png.Length - 6)).ToArray());
                Assert.Throws<InvalidDataException>(() => new PreviewImageCreator().GetCreatedPreviewImageBitmap(file));
                File.WriteAllBytes(file, before);
                Assert.Throws<InvalidDataException>(() => new PreviewImageCreator().GetCreatedPreviewImageBitmap(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
