using System;

using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Localization;
using Dalledor.Storage;

using Recar2.Algorithms;

namespace Recar2.Core
{
	/// <summary>
	/// Конфигурации всех типов транспортных средств на системе.
	/// </summary>
	public sealed class VehicleDirections
	{
		/// <summary>
		/// Получает или задает конфигурацию транспортного средства для неопределенного направления движения.
		/// </summary>
		public VehicleDirection Undefined { get; set; }

		/// <summary>
		/// Получает или задает конфигурацию транспортного средства для направления вверх.
		/// </summary>
		public VehicleDirection Up { get; set; }

		/// <summary>
		/// Получает или задает конфигурацию транспортного средства для направления вниз.
		/// </summary>
		public VehicleDirection Down { get; set; }

		/// <summary>
		/// Получает или задает конфигурацию транспортного средства по направлению движения <paramref name="movementDirection"/>.
		/// </summary>
		/// <param name="movementDirection">Направление движения.</param>
		/// <returns>Конфигурация транспортного средства, соответствующая заданному направлению движения.</returns>
		public VehicleDirection this[MovementDirection movementDirection]
		{
			// BottomUp maps to Up and TopDown to Down. Any other value, including one cast from an undefined
			// integer, throws ArgumentException rather than falling back to Undefined.
			get
			{
				switch (movementDirection)
				{
					case MovementDirection.BottomUp: return Up;
					case MovementDirection.TopDown: return Down;
					case MovementDirection.Undefined: return Undefined;
					default: throw new ArgumentException("Invalid movement direction.", "movementDirection");
				}
			}
			// The setter uses the same mapping as the getter, so a value written through the
			// indexer is read back under the same direction.
			set
			{
				switch (movementDirection)
				{
					case MovementDirection.BottomUp: Up = value; break;
					case MovementDirection.TopDown: Down = value; break;
					case MovementDirection.Undefined: Undefined = value; break;
					default: throw new ArgumentException("Invalid movement direction.", "movementDirection");
				}
			}
		}

		///<summary>
		/// Создает новый объект класса <see cref="VehicleDirections"/>.
		///</summary>
		public VehicleDirections()
		{
			// A new instance always starts with the mapping Down to Entry and Up to Exit before
			// any configuration is loaded.
			SetDefaults();
		}

		internal void SaveConfiguration(IObjectStorageWriter writer)
		{
			Verify.Argument.IsNotNull(writer, "writer");

			// These parameter keys must stay identical to those in LoadConfiguration, or saved
			// values will not be found and the defaults will apply.
			writer.WriteParameter("Undefined", Undefined);
			writer.WriteParameter("Down", Down);
			writer.WriteParameter("Up", Up);
		}

		internal void LoadConfiguration(IObjectStorageReader reader)
		{
			Verify.Argument.IsNotNull(reader, "reader");

			// Each missing key falls back to the same value SetDefaults uses. A partly written
			// configuration therefore yields the default mapping only for the absent directions.
			Undefined = reader.TryReadParameter("Undefined", VehicleDirection.Undefined);
			Down = reader.TryReadParameter("Down", VehicleDirection.Entry);
			Up = reader.TryReadParameter("Up", VehicleDirection.Exit);
		}

		internal void SetDefaults()
		{
			Undefined = VehicleDirection.Undefined;
			Down = VehicleDirection.Entry;
			Up = VehicleDirection.Exit;
		}
	}
}
