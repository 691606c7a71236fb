namespace Velvavan.ComInterop
{
	internal enum ComResults
	{
		S_OK = 1,
		S_FALSE = 0
	}
}
