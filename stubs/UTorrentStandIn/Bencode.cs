// This file is part of a stand-in for the uTorrent program's Web UI, written for this project's tests
// and README; it is not the real uTorrent program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UTorrentStandIn
{
    /// <summary>
    /// Reads one bencoded value: integers become <see cref="long"/>, strings <see cref="T:byte[]"/>, lists
    /// <see cref="List{Object}"/> and dictionaries <see cref="Dictionary{String, Object}"/> with UTF-8 keys.
    /// It also notes where the value of the top dictionary's <c>info</c> key lies, for the torrent's hash.
    /// </summary>
    public class BencodeReader
    {
        #region Fields

        private readonly byte[] _data;
        private int _pos;

        #endregion

        #region Constructor

        /// <summary>
        /// Makes a reader over the given bytes.
        /// </summary>
        public BencodeReader(byte[] data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Offset of the top dictionary's <c>info</c> value in the data, -1 when there is none.
        /// </summary>
        public int InfoStart { get; private set; } = -1;

        /// <summary>
        /// Length in bytes of the top dictionary's <c>info</c> value.
        /// </summary>
        public int InfoLength { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the whole data as one value; throws <see cref="FormatException"/> when it is not bencode.
        /// </summary>
        public object ReadDocument()
        {
            _pos = 0;
            InfoStart = -1;
            object value = readValue(true);
            if (_pos != _data.Length)
                throw new FormatException("Bytes follow the bencoded value.");
            return value;
        }

        private object readValue(bool top)
        {
            byte b = peek();
            if (b == 'i')
            {
                _pos++;
                return readNumber('e');
            }
            if (b == 'l')
            {
                _pos++;
                List<object> list = new List<object>();
                while (peek() != 'e')
                    list.Add(readValue(false));
                _pos++;
                return list;
            }
            if (b == 'd')
            {
                _pos++;
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                while (peek() != 'e')
                {
                    string key = Encoding.UTF8.GetString(readString());
                    int start = _pos;
                    dictionary[key] = readValue(false);
                    if (top && key == "info")
                    {
                        InfoStart = start;
                        InfoLength = _pos - start;
                    }
                }
                _pos++;
                return dictionary;
            }
            if (b >= '0' && b <= '9')
                return readString();
            throw new FormatException("Unexpected byte in bencode at " + _pos + ".");
        }

        private byte peek()
        {
            if (_pos >= _data.Length)
                throw new FormatException("Bencode ends too early.");
            return _data[_pos];
        }

        private long readNumber(char end)
        {
            int start = _pos;
            while (peek() != end)
                _pos++;
            string text = Encoding.ASCII.GetString(_data, start, _pos - start);
            _pos++;
            return long.Parse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        private byte[] readString()
        {
            long length = readNumber(':');
            if (length < 0 || length > _data.Length - _pos)
                throw new FormatException("Bencode string runs past the end.");
            byte[] text = new byte[length];
            Array.Copy(_data, _pos, text, 0, length);
            _pos += (int)length;
            return text;
        }

        #endregion
    }
}
