/// <summary>
/// Creates or deletes a directory path given as a string.
/// </summary>
interface IPathOperations{
    void CreateDirectoryPath (string path);
    void DeleteDirectoryPath (string path);
}
