namespace QuateVia.updater
{
    /// <summary>
    /// The state of a long process as a progress dialog shows it: title, the text by its slider and
    /// the progress from 0 to 1.
    /// </summary>
    public class ProgressUpdate
    {
        public string title;
        public string sliderText;
        public float progress;
        public bool indeterminate;
        public bool cancelable;

        public ProgressUpdate(string title, string message, float progress, bool indeterminate, bool cancelable)
        {
            this.title = title;
            this.sliderText = message;
            this.progress = progress;
            this.indeterminate = indeterminate;
            this.cancelable = cancelable;
        }
    }
}
