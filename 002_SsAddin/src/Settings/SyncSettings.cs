using System;
using System.ComponentModel;
using System.IO;
using System.Net;

using SsAddin;
using SsSettings;

namespace Sealed
{
    /// <summary>
    /// A settings file kept in step with its master copy on the settings server, fetched from
    /// BizLogic.SettingsServerUrl. Both calls answer through their event, raised on the caller's
    /// synchronization context, with the error in Message.
    /// </summary>
    public class SyncSettings<T> : SsSettings<T> where T : class, new()
    {
        public event SettingEventHandler CheckNeedUpdateFinished;
        public event SettingEventHandler UpdateFinished;

        public SyncSettings(string filename) : base(filename)
        {
        }

        /// <summary>
        /// Flag tells whether the server copy differs from the local data.
        /// </summary>
        public void CheckNeedUpdate(BizLogic logic)
        {
            download(logic, (server, error) =>
                CheckNeedUpdateFinished?.Invoke(this, new SettingEventArgs(error, (null == error) && (toXml(server) != toXml(data)))));
        }

        /// <summary>
        /// Takes the server copy as the data and writes the local file.
        /// </summary>
        public void ReadFromServer(BizLogic logic)
        {
            download(logic, (server, error) =>
            {
                if (null == error)
                {
                    data = server;
                    error = Write() ? null : ErrorMessage;
                }
                UpdateFinished?.Invoke(this, new SettingEventArgs(error, false));
            });
        }

        private void download(BizLogic logic, Action<T, string> finished)
        {
            WebClient client = new WebClient();
            client.DownloadDataCompleted += (sender, e) =>
            {
                client.Dispose();
                T server = null;
                string error = e.Error?.Message;
                try
                {
                    server = (null == error) ? (T)Serializer.Deserialize(new MemoryStream(e.Result)) : null;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                finished(server, error);
            };
            try
            {
                client.DownloadDataAsync(new Uri(logic.SettingsServerUrl ?? ""));
            }
            catch (Exception e)
            {
                AsyncOperationManager.CreateOperation(null).PostOperationCompleted(state => finished(null, e.Message), null);
            }
        }

        private static string toXml(T value)
        {
            using (StringWriter writer = new StringWriter())
            {
                Serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
