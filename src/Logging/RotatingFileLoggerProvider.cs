/*
 * Registers under the configuration alias RotatingFile and makes every processor a
 * RotatingFileLoggerProcessor.
 */
using Karambolo.Extensions.Logging.File;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ElraBex.Logging
{
    [ProviderAlias("RotatingFile")]
    public class RotatingFileLoggerProvider(
        FileLoggerContext context,
        IOptionsMonitor<RotatingFileLoggerOptions> options,
        string optionsName)
        : FileLoggerProvider(context, options, optionsName)
    {
        /// <summary>
        /// The settings argument is ignored; the processor is built from the shared Context alone.
        /// </summary>
        protected override IFileLoggerProcessor CreateProcessor(
            IFileLoggerSettings settings) => new RotatingFileLoggerProcessor(Context);
            
    }
}
