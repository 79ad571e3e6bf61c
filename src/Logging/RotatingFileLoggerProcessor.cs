using System;
using System.IO;
using System.Text;
using Karambolo.Extensions.Logging.File;

namespace ElraBex.Logging
{
    /// <summary>
    /// Appends each entry to BasePath/Path, a relative BasePath being taken from the app's folder. When
    /// the next entry would take the file past MaxFileSize (the file's, else the provider's), the files
    /// rotate: app.log becomes app.1.log, each older one moves up by one, and the one that would pass
    /// MaxFiles is deleted.
    /// </summary>
    public class RotatingFileLoggerProcessor : IFileLoggerProcessor
    {
        private readonly object _writeLock = new object();

        /// <summary>
        /// The processor takes its settings with each entry, so the context holds nothing it needs.
        /// </summary>
        public RotatingFileLoggerProcessor(FileLoggerContext context)
        {
        }

        public void Write(string entry, ILogFileSettings fileSettings, IFileLoggerSettings settings)
        {
            var path = Path.Combine(AppContext.BaseDirectory, settings.BasePath ?? "", fileSettings.Path);
            var maxFileSize = fileSettings.MaxFileSize ?? settings.MaxFileSize;
            // No MaxFiles: no file is deleted.
            var maxFiles = (fileSettings as RotatingLogFileOptions)?.MaxFiles ?? (settings as RotatingFileLoggerOptions)?.MaxFiles;
            var line = entry + Environment.NewLine;

            lock (_writeLock)
            {
                var file = new FileInfo(path);
                if (!file.Exists)
                {
                    file.Directory.Create();
                }
                else if (file.Length + Encoding.UTF8.GetByteCount(line) > maxFileSize)
                {
                    Rotate(path, maxFiles);
                }

                File.AppendAllText(path, line);
            }
        }

        /// <summary>
        /// Moves every file of the path up by one counter, the current file taking 1, and deletes those that
        /// would reach MaxFiles, so that at most MaxFiles files remain with the new current one.
        /// </summary>
        private static void Rotate(string path, int? maxFiles)
        {
            var firstFree = 1;
            while (File.Exists(WithCounter(path, firstFree)))
            {
                firstFree++;
            }

            for (var counter = firstFree - 1; counter >= 0; counter--)
            {
                var from = counter == 0 ? path : WithCounter(path, counter);
                if (counter + 1 >= maxFiles)
                {
                    File.Delete(from);
                }
                else
                {
                    File.Move(from, WithCounter(path, counter + 1), overwrite: true);
                }
            }
        }

        private static string WithCounter(string path, int counter)
        {
            return $"{Path.ChangeExtension(path, null)}.{counter}{Path.GetExtension(path)}";
        }
    }
}
