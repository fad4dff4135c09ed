/// <summary>
/// An archive store with a Guid id and index settings; it creates file readers, takes listeners,
/// uses drives, loads, stops and reports status.
/// </summary>
internal interface IArchiveStorage
{
	System.Guid Id { get; }

	IArchiveIndex Settings { get; }

	IArchiveReader CreateFileReader(ArchiveFileEntry file);

	void AddListener(ArchiveListener listener);

	bool CanUseDrive(System.Guid driveId, int value);

	void LoadAchive();

	void Stop();

	void UpdateDescriptionsFiles();

	ArchiveStatus GetStatus();
}
