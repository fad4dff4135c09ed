/// <summary>
/// Makes the parts of the face search that pair a found face with the persons of the database.
/// </summary>
internal static class FaceRecognizerLocator
{
    internal static class FaceRecognizerFactory
    {
        /// <summary>
        /// The search of the persons of the channel's database copy (the one in <paramref name="tracker"/>)
        /// with the engine's comparison of indexes.
        /// </summary>
        public static IFaceStorage CreatePairedDataController(string databasePath, IFaceEngine engine, ChannelTracker tracker)
        {
            return new FaceIdentifier(engine.GetIndexSerializer(), tracker);
        }
    }
}
