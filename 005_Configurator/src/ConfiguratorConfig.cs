/*
 * Holds the configurator's settings, at present a single full-version flag that defaults to true,
 * and stores it as XML through the ApplicationExtensions file helpers. Both methods log failures
 * as warnings instead of throwing.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Configurator
{
	/// <summary>
	/// Конфигурация конфигуратора
	/// </summary>
	[Serializable]
	public class ConfiguratorConfig
	{
		public bool IsFullVersion;
		public ConfiguratorConfig()
		{
			IsFullVersion = true;
		}


		public bool Serialize(string saveConfigFileName)
		{
			try
			{
				// A null or empty name skips saving and still counts as success.
				if (String.IsNullOrEmpty(saveConfigFileName))
					return true;

				var serializer = new XmlSerializer(typeof(ConfiguratorConfig));
				using (var memStream = new MemoryStream())
				{
					// The object is serialized to memory first, so the whole file goes out in one
					// SaveFile call whose result is returned.
					serializer.Serialize(memStream, this);

					return ApplicationExtensions.SaveFile(saveConfigFileName, memStream.ToArray());
				}
			}
			catch (Exception ex)
			{
				Log.Warning(ex, "");
				return false;
			}
		}
		/// <summary>
		/// Десериализовать состояние конфигуратора из файла
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		public static ConfiguratorConfig Deserialize(string fileName)
		{
			try
			{
				var deserializer = new XmlSerializer(typeof(ConfiguratorConfig));
				var fileBytes = ApplicationExtensions.LoadFile(fileName);
				if (fileBytes != null)
				{
					using (var sr = new MemoryStream(fileBytes))
					{
						return (ConfiguratorConfig)deserializer.Deserialize(sr);
					}
				}
				// Reached when LoadFile gives no bytes; callers get null here and on any error, so
				// they must supply their own default.
				return null;
			}
			catch (Exception ex)
			{
				Log.Warning(ex, "");
				return null;
			}
		}
	}





}
