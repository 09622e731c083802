// Stand-in for the uTorrent Web UI client library that the project was built against: only the
// members that the project calls, written for this project. See README.md.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cleverscape.UTorrentClient.WebClient
{
    /// <summary>
    /// One server setting, by name and type; SettingBase&lt;T&gt; holds its value.
    /// </summary>
    public abstract class SettingBase
    {
        #region Ctor

        internal SettingBase(UTorrentWebClient client, string name, SettingType type)
        {
            Client = client;
            Name = name;
            Type = type;
        }

        #endregion

        #region Properties

        public string Name { get; private set; }

        public SettingType Type { get; private set; }

        internal UTorrentWebClient Client { get; private set; }

        #endregion
    }

    /// <summary>
    /// A setting with a typed value; setting the value sends it to the server.
    /// </summary>
    public class SettingBase<T> : SettingBase
    {
        private T _value;

        internal SettingBase(UTorrentWebClient client, string name, SettingType type, T value)
            : base(client, name, type)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // The server takes every value as text, booleans in lower case.
                string text = value is bool ? value.ToString().ToLowerInvariant() : value.ToString();
                Client.Send("action=setsetting&s=" + Client.Escape(Name) + "&v=" + Client.Escape(text));
            }
        }
    }

    /// <summary>
    /// A setting whose value is text, such as a folder.
    /// </summary>
    public class SettingString : SettingBase<string>
    {
        internal SettingString(UTorrentWebClient client, string name, string value)
            : base(client, name, SettingType.String, value)
        {
        }
    }

    /// <summary>
    /// The server's settings as loaded once.
    /// </summary>
    public class SettingsCollection : ReadOnlyCollection<SettingBase>
    {
        internal SettingsCollection(IList<SettingBase> settings)
            : base(settings)
        {
        }
    }
}
