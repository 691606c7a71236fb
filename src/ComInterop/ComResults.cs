/*
 * Names the two success HRESULT values, zero and one.
 */
namespace Velvavan.ComInterop
{
	internal enum ComResults
	{
		S_OK = 0,
		S_FALSE = 1
	}
}
