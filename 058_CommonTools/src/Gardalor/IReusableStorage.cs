/*
 * Contract for requesting an array for a given size and handing it back later.
 */
namespace Gardalor
{
	public interface IReusableStorage<T>
	{
		T[] AcquireData(int size);

		void ReleaseData(T[] array);
	}
}
