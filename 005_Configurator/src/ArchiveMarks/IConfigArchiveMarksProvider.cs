/*
 * Exposes a settable, serializable list of archive mark categories for configuration.
 */
using Gardalor.Archiving;
using Gardalor.Serialization;

namespace Configurator.ArchiveMarks
{
	interface IConfigArchiveMarksProvider
	{
		SerializableList<ArchiveMarkCategory> ArchiveMarkCategories { get; set; }
	}
}
