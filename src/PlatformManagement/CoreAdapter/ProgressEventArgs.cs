namespace torneTec.PlatformManagement.CoreAdapter
{
    using System;

    /// <summary>
    /// Describes the progress of an application download.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// The state of the download.
        /// </summary>
        public readonly DownloadStatus status;

        /// <summary>
        /// The progress of the download, 1 when it starts.
        /// </summary>
        public readonly int progress;

        /// <summary>
        /// The description of the current download step.
        /// </summary>
        public readonly string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class.
        /// </summary>
        /// <param name="status">The state of the download.</param>
        /// <param name="progress">The progress of the download.</param>
        /// <param name="description">The description of the current download step.</param>
        public ProgressEventArgs(DownloadStatus status, int progress, string description)
        {
            this.status = status;
            this.progress = progress;
            this.description = description;
        }

        /// <summary>
        /// The states of a download.
        /// </summary>
        public enum DownloadStatus
        {
            /// <summary>
            /// The download is running.
            /// </summary>
            Running,

            /// <summary>
            /// The download failed.
            /// </summary>
            Failed,

            /// <summary>
            /// The download is finished.
            /// </summary>
            Finished
        }
    }
}
