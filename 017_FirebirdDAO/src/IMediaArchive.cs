/// <summary>
/// Media archive with a start, stop and save lifecycle, plus listeners, drive usage checks, media
/// readers per description, media blocks and status.
/// </summary>
internal interface IMediaArchive
{
	void AddListener(ArchiveListener listener);

	bool CanUseDrive(System.Guid driveId, int value);

	Gardalor.NewArchive.IMediaReader<MediaDescription> OpenMediaReader(MediaDescription description, bool flag);

	void Start();

	void Stop();

	System.Collections.Generic.IEnumerable<MediaBlock> GetDriveIds();

	void Save();

	ArchiveStatus GetStatus();
}
