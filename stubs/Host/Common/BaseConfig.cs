// Stand-in for the back-office host's XML configuration base (Brarovo.Common.BaseConfig):
// a config is an XML-serialised object kept in a file of the host's config folder.
using System;
using System.IO;
using System.Xml.Serialization;
using log4net;

namespace Brarovo.Common
{
    public abstract class BaseConfig
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(BaseConfig));

        /// <summary>The host's config folder: "config" beside the host's binaries.</summary>
        public static string ConfigDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");

        protected static string GetConfigFullPath(string fileName)
        {
            Directory.CreateDirectory(ConfigDirectory);
            return Path.Combine(ConfigDirectory, fileName);
        }

        protected static T InstanceLoad<T>(string fileName) where T : BaseConfig
        {
            var path = GetConfigFullPath(fileName);
            if (!File.Exists(path))
                return null;
            try
            {
                using (var stream = File.OpenRead(path))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            catch (InvalidOperationException e)
            {
                log.Warn("Can't read config " + path, e);
                return null;
            }
        }

        public void InstanceSave(string fileName)
        {
            using (var stream = File.Create(GetConfigFullPath(fileName)))
                new XmlSerializer(GetType()).Serialize(stream, this);
        }
    }
}
