namespace VaultExplorer.Common.Utils
{
    public static class PaintHelper
    {
        /// <summary>
        /// Turns a BGR colour, as the vault stores a state's colour, into "#RRGGBB".
        /// </summary>
        public static string GetRevisionStateTrueHtmlColor(this int color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
        }
    }
}
