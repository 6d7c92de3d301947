using System.Text;
using UnityEngine;

namespace UserLibrary
{
    public class HpLib_GSystem : SingletonMonoBehaviour<HpLib_GSystem>
    {
        static HpLib_GSystem()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        void Awake()
        {
            this.CheckInstance();
        }

        /// <summary>
        /// The bytes of the TextAsset _name in Resources, or null.
        /// </summary>
        public byte[] GetLoadResourceBuffer(string _name)
        {
            TextAsset asset = Resources.Load<TextAsset>(_name);
            return asset == null ? null : asset.bytes;
        }

        /// <summary>
        /// Reads _bytes bytes from _pos, big-endian.
        /// </summary>
        public int ConnectRead(byte[] _buffer, int _pos, int _bytes)
        {
            int value = 0;
            for (int i = 0; i < _bytes; ++i)
            {
                value = (value << 8) | (_buffer[_pos + i] & 0xFF);
            }
            return value;
        }

        public string ByteShiftJis(byte[] _buffer, int _pos, int _length)
        {
            return Encoding.GetEncoding(932).GetString(_buffer, _pos, _length);
        }

        /// <summary>
        /// Valid UTF-8 is read as UTF-8, anything else as Shift-JIS.
        /// </summary>
        public static string GetEncodingString(byte[] _bytes)
        {
            try
            {
                return new UTF8Encoding(false, true).GetString(_bytes);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding(932).GetString(_bytes);
            }
        }
    }
}
