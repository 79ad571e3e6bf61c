/*
 * Carries the jack type reported by a module notification to JackChanged handlers.
 */
using System;

namespace ElraBex.JackRetask
{
    public class JackRetaskEventArgs : EventArgs
    {
        public eAudioJackType AudioJackType { get; private set; }

        public JackRetaskEventArgs(eAudioJackType jackType)
        {
            AudioJackType = jackType;
        }
    }
}
