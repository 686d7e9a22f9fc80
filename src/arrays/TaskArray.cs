namespace DirCleaner.arrays
{
    /// <summary>
    /// One cleaning rule, as the rule service sends it and as ./tasks/{Name}.json stores it.
    /// </summary>
    public class TaskArray
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public string Regex { get; set; }
        public string AppName { get; set; }
        public int Notice { get; set; }
        public bool match { get; set; }
        public string iconPath { get; set; }
    }
}
