namespace Renbemex
{
	public delegate void SPPCallback(SPPCallbackData data);

	/// <summary>
	/// An SPP answer has the same shape as a passport one.
	/// </summary>
	public class SPPCallbackData : CallbackData
	{
	}
}
