/*
 * Builds the byte layouts for jack-retasking property requests: a KS property header made of a set
 * Guid, an id and flags, followed by an 8-byte parameter block. ParamsUnion overlays the
 * supported-types bitmap and the jack type at the same offset. KSPROPERTY_UNIVERSALAUDIOJACK pairs
 * a header with parameters for a get or a set of the jack type.
 */
using System;
using System.Runtime.InteropServices;

namespace ElraBex.JackRetask
{
    public struct KSPROPERTY
    {
        public Guid Set;
        public int Id;
        public int Flags;

        public KSPROPERTY(Guid set, int id, int flags)
        {
            Set = set;
            Id = id;
            Flags = flags;
        }

        /// <summary>
        /// Guid.ToByteArray gives 16 bytes and each int gives 4 in machine byte order, so the
        /// header is 24 bytes: Guid at 0, Id at 16, Flags at 20.
        /// </summary>
        public byte[] ToByteArray()
        {
            var guidBytes = Set.ToByteArray();
            var idBytes = BitConverter.GetBytes(Id);
            var flagsBytes = BitConverter.GetBytes(Flags);
            var ret = new byte[guidBytes.Length + idBytes.Length + flagsBytes.Length];
            guidBytes.CopyTo(ret, 0);
            idBytes.CopyTo(ret, guidBytes.Length);
            flagsBytes.CopyTo(ret, guidBytes.Length + idBytes.Length);
            return ret;
        }
    }

    /// <summary>
    /// Explicit layout puts both fields at offset 0, so writing one overwrites the storage of the
    /// other.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ParamsUnion
    {
        [FieldOffset(0)]
        public SUPPORTED_AUDIO_JACK_TYPES AudioJackRetaskSupportBitMap;

        [FieldOffset(0)]
        public eAudioJackType AudioJackType;

        public ParamsUnion(eAudioJackType type)
        {
            // Both fields have to be assigned in the constructor; the second write lands on the
            // same offset as the first.
            AudioJackRetaskSupportBitMap = SUPPORTED_AUDIO_JACK_TYPES.Undefined;
            AudioJackType = type;
        }

        /// <summary>
        /// Writes the jack type's four bytes and pads with four zero bytes to fill the fixed 8-byte
        /// block.
        /// </summary>
        public byte[] ToByteArray()
        {
            var jackTypeBytes = BitConverter.GetBytes((int)AudioJackType);
            var ret = new byte[8];
            jackTypeBytes.CopyTo(ret, 0);
            return ret;
        }
    }

    public struct KSPROPERTY_UNIVERSALAUDIOJACK
    {
        public KSPROPERTY KsProp;
        public ParamsUnion Params;

        /// <summary>
        /// The int argument is not read; this overload only builds a get request with zeroed
        /// parameters.
        /// </summary>
        public KSPROPERTY_UNIVERSALAUDIOJACK(int unused)
        {
            Guid guid = Guid.Parse("F215121A-95AA-4E50-9504-697E55E583AB");
            KsProp = new KSPROPERTY(guid, (int)KSPROPERTY_SDCAEXT_UNIVERSALAUDIOJACK.KSPROPERTY_SDCAEXT_AUDIO_JACK_TYPE, (int)KsPropertyTypeEnum.KsPropertyTypeGet);
            Params = new ParamsUnion();
        }

        public KSPROPERTY_UNIVERSALAUDIOJACK(eAudioJackType type)
        {
            Guid guid = Guid.Parse("F215121A-95AA-4E50-9504-697E55E583AB");
            KsProp = new KSPROPERTY(guid, (int)KSPROPERTY_SDCAEXT_UNIVERSALAUDIOJACK.KSPROPERTY_SDCAEXT_AUDIO_JACK_TYPE, (int)KsPropertyTypeEnum.KsPropertyTypeSet);
            Params = new ParamsUnion(type);
        }

        /// <summary>
        /// Uses the same 24-plus-8-byte layout as the payload built in JackRetaskComm.
        /// </summary>
        public byte[] ToByteArray()
        {
            var property = KsProp.ToByteArray();
            var parameters = Params.ToByteArray();
            var ret = new byte[property.Length + parameters.Length];
            property.CopyTo(ret, 0);
            parameters.CopyTo(ret, property.Length);
            return ret;
        }
    }
}
