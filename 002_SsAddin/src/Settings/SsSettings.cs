/*
 * Loads and saves one settings object of type T as XML. SerializableColor lets Color values pass
 * through XmlSerializer, and SettingEventArgs carries the results of asynchronous setting calls.
 * Read must run before Check or Write, because Read creates data.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace SsSettings
{
    public delegate void SettingEventHandler(object sender, SettingEventArgs e);

    /// <summary>
    /// Message is null on success and tells the error otherwise.
    /// </summary>
    public class SettingEventArgs : EventArgs
    {
        public string Message { get; private set; }
        /// <summary>
        /// SyncSettings sets this to whether the server copy differs, and passes false after a
        /// server read.
        /// </summary>
        public bool   Flag    { get; private set; }

        public SettingEventArgs(string message, bool flag)
        {
            Message = message;
            Flag    = flag;
        }
    }

    /// <summary>
    /// A colour that XmlSerializer can store: it is kept as its ARGB value.
    /// </summary>
    [Serializable()]
    public class SerializableColor
    {
        /// <summary>
        /// XmlSerializer cannot store a Color itself, so only Argb goes to the XML; opaque red, for
        /// example, is stored as -65536 (0xFFFF0000).
        /// </summary>
        [XmlIgnore]
        public Color Value { get; set; }

        public int Argb
        {
            get { return Value.ToArgb(); }
            set { Value = Color.FromArgb(value); }
        }

        public SerializableColor()
        {
        }

        public SerializableColor(Color color)
        {
            Value = color;
        }
    }

    /// <summary>
    /// Settings kept in an XML file. Data stays null until Read, which loads the file or starts
    /// from a new T when there is none.
    /// </summary>
    public class SsSettings<T> where T : class, new()
    {
        /// <summary>
        /// One serializer per type argument, built once and used by every instance and by
        /// subclasses such as SyncSettings.
        /// </summary>
        protected static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));

        protected string Filename;
        protected T      data;

        public T      Data         { get { return data; } }
        public string ErrorMessage { get; protected set; }

        public SsSettings(string filename)
        {
            Filename = filename;
        }

        public virtual bool Read()
        {
            try
            {
                if (File.Exists(Filename))
                {
                    using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                    {
                        data = (T)Serializer.Deserialize(fs);
                    }
                }
                else
                {
                    // A missing file is not an error: a default T is made and Read returns true,
                    // so a first start works.
                    data = new T();
                }
                return true;
            }
            catch (Exception e)
            {
                // On failure data keeps its old value, which is null on a first Read, so Check
                // then returns false.
                ErrorMessage = e.Message;
                return false;
            }
        }

        public virtual bool Check()
        {
            return null != data;
        }

        protected virtual void BeforeWrite()
        {
        }

        public virtual bool Write()
        {
            try
            {
                // Runs before FileMode.Create truncates the file, so an exception here leaves the
                // old file as it was.
                BeforeWrite();
                using (FileStream fs = new FileStream(Filename, FileMode.Create, FileAccess.Write))
                {
                    Serializer.Serialize(fs, data);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return false;
            }
        }
    }
}
