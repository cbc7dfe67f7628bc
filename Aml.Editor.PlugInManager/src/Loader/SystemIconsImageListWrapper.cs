using System.Drawing;

namespace Aml.Editor.PlugInManager.Loader
{
    /// <summary>
    /// Compares the icons the system gives files.
    /// </summary>
    public static class SystemIconsImageListWrapper
    {
        /// <summary>
        /// True when both images have the same size and pixels; false when either is missing.
        /// </summary>
        public static bool DoImagesMatch(ref Bitmap first, ref Bitmap second)
        {
            if (first == null || second == null || first.Size != second.Size)
                return false;
            for (int x = 0; x < first.Width; x++)
                for (int y = 0; y < first.Height; y++)
                    if (first.GetPixel(x, y) != second.GetPixel(x, y))
                        return false;
            return true;
        }
    }
}
