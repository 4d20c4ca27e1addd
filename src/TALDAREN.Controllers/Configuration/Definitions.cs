/*
 * Loads and saves the application settings and database connection files as XML. Config is loaded
 * on first access and cached for the rest of the process. Progress and errors are reported through
 * the static Message event. Settings are read from a load path and written to a separate save
 * path. Connection files go to whatever path the caller gives.
 */
using TALDAREN.DB;
using TALDAREN.Model;
using BELVOVEX.Log;
using BELVOVEX.Log.Providers;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TALDAREN.Controllers.Configuration
{
	public static class Definitions
	{
		/// <summary>
		/// Null until Config is first read, and it stays set after that.
		/// </summary>
		private static Config config;

		public static event EventHandler<BELVOVEX.Tools.General.MessageEventArgs> Message;

		/// <summary>
		/// Never throws. A missing file, or one that cannot be read, gives a default Config. Read
		/// errors are also logged and announced through Message.
		/// </summary>
		private static Config LoadConfig()
		{
			if (Globals.TALDARENSettingsFileExists)
			{
				var path = Globals.TALDARENSettingsLoadPath;
				try
				{
					var serializer = new XmlSerializer(typeof(Config));
					using (var file = File.OpenRead(path))
					{
						var config = (Config)serializer.Deserialize(file);
						file.Close();
						Message?.Invoke(null, new BELVOVEX.Tools.General.MessageEventArgs(string.Format(ResX.TALDAREN.ConnectionFileLoaded, path)));
						return config;
					}
				}
				catch(Exception ex)
				{
					Message?.Invoke(null, new BELVOVEX.Tools.General.MessageEventArgs(string.Format(ResX.TALDAREN.ErrorLoadingConnectionFile, path)));
					LogBook.Instance.Add(new ExceptionLogProvider(ex));
				}
			}
			// A default Config is returned both when the file is absent and after a failure, and
			// the Config property then caches it.
			return new Config();
		}

		/// <summary>
		/// Reading Definitions.Config first triggers a load if nothing has been loaded yet. If that
		/// load failed, defaults get written out.
		/// </summary>
		public static void SaveConfig()
		{
			var path = Globals.TALDARENSettingsSavePath;
			var xmlWriterSettings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
			try
			{
				using (FileStream fs = File.Create(path))
				using (XmlWriter xmlWriter = XmlWriter.Create(fs, xmlWriterSettings))
				{
					// Using the empty qualified name keeps the serializer from writing xmlns
					// attributes on the root element.
					var ns = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });
					var serializer = new XmlSerializer(typeof(Config));
					serializer.Serialize(xmlWriter, Definitions.Config, ns);
					xmlWriter.Flush();
					xmlWriter.Close();
					Message?.Invoke(null, new BELVOVEX.Tools.General.MessageEventArgs(string.Format(ResX.TALDAREN.ConnectionFileSaved, path)));
				}
			}
			catch (Exception e)
			{
				Message?.Invoke(null, new BELVOVEX.Tools.General.MessageEventArgs(string.Format(ResX.TALDAREN.ErrorSavingConnectionFile, path)));
				// The failure is reported through Message and is then rethrown as an
				// ApplicationException, so callers have to handle it.
				throw new ApplicationException(ResX.Config.ApplicationSettingsCouldNotBeSaved + Environment.NewLine + e.Message);
			}
		}

		/// <summary>
		/// A missing file throws FileNotFoundException. A file that cannot be read or parsed is
		/// logged, and the method returns null.
		/// </summary>
		public static DatabaseConnection LoadDatabaseConnection(string fileName)
		{
			if (!File.Exists(fileName))
				throw new FileNotFoundException("File " + fileName + " not found.");
			try
			{
				var serializer = new XmlSerializer(typeof(DatabaseConnection));
				using (var file = File.OpenRead(fileName))
				{
					var connection = (DatabaseConnection)serializer.Deserialize(file);
					file.Close();
					return connection;
				}
			}
			catch(Exception exc)
			{
				LogBook.Instance.Add(new ExceptionLogProvider(exc));
			}
			return null;
		}

		public static void SaveDatabaseConnection(string fileName, DatabaseConnection connection)
		{
			// Any existing file is deleted first, so the file holds only the newly written
			// connection. Errors are not caught here.
			if (File.Exists(fileName))
				File.Delete(fileName);
			var xmlWriterSettings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
			using (FileStream fs = File.Create(fileName))
			using (XmlWriter xmlWriter = XmlWriter.Create(fs, xmlWriterSettings))
			{

				var ns = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });
				var serializer = new XmlSerializer(typeof(DatabaseConnection));
				serializer.Serialize(xmlWriter, connection, ns);
				xmlWriter.Flush();
				xmlWriter.Close();
			}
		}

		#region Properties

		/// <summary>
		/// Loads the settings on first read only, so changes made to the file later are not picked
		/// up.
		/// </summary>
		public static Config Config
		{
			get
			{
				if (config == null)
					config = LoadConfig();
                return config;
			}
		}

		#endregion
	}
}
