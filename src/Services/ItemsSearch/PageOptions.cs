namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    public class PageOptions
    {
        public PageOptions(int number, int size)
        {
            Number = number;
            Size = size;
        }

        /// <summary>
        /// The page asked for; 0 while all pages are loaded.
        /// </summary>
        public int Number { get; set; }

        public int Size { get; }
    }
}
