namespace YARFU.Model
{
    using System.Drawing;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads the preview image that Revit embeds in each saved family file: a PNG stream, found by
    /// its signature and read chunk by chunk through its IEND chunk.
    /// </summary>
    public class PreviewImageCreator
    {
        private static readonly byte[] png_signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public Bitmap GetCreatedPreviewImageBitmap(string family_path)
        {
            byte[] data = File.ReadAllBytes(family_path);

            int start = -1;
            for (int i = 0; i + png_signature.Length <= data.Length && start < 0; i++)
            {
                int j = 0;
                while (j < png_signature.Length && data[i + j] == png_signature[j]) j++;
                if (j == png_signature.Length) start = i;
            }
            if (start < 0)
                throw new InvalidDataException(family_path + " holds no preview image.");

            // Each chunk is its length (4 bytes, big-endian), its type (4), its data and a CRC (4).
            int end = start + png_signature.Length;
            string chunk_type = "";
            while (chunk_type != "IEND")
            {
                int length = end + 8 <= data.Length
                    ? (data[end] << 24) | (data[end + 1] << 16) | (data[end + 2] << 8) | data[end + 3]
                    : -1;
                if (length < 0 || end + 12 + length > data.Length)
                    throw new InvalidDataException(family_path + " holds a preview image that ends early.");
                chunk_type = Encoding.ASCII.GetString(data, end + 4, 4);
                end += 12 + length;
            }

            return new Bitmap(new MemoryStream(data, start, end - start));
        }
    }
}
