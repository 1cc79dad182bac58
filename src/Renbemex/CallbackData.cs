/*
 * Holds a call's result code, data and error text; res 0 means success and -1 a transport error.
 */
using LitJson;

namespace Renbemex
{
	public class CallbackData
	{
		public CallbackData()
		{
			
		}
		public JsonData data = null;		
		public int res = -1;
		public string errMsg = string.Empty;
		
		public bool Success
		{
			get { return res == 0; }
		}

		public bool WWWError
		{
			get {return res == -1;}
		}
	}
}
