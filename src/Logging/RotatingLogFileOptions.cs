/*
 * Per-file log options with an optional MaxFiles value, which the copy constructor copies after
 * the base copy.
 */
using Karambolo.Extensions.Logging.File;

namespace ElraBex.Logging
{
    public class RotatingLogFileOptions : LogFileOptions
    {
        public RotatingLogFileOptions()
        {
        }

        public RotatingLogFileOptions(RotatingLogFileOptions other) : base(other)
        {
            MaxFiles = other.MaxFiles;
        }

        public int? MaxFiles { get; set; }
    }
}
