/// <summary>
/// Receives a file visit context through a single Accept call.
/// </summary>
internal interface IEntryVisitor
{
	void Accept(FileVisitContext context);
}
