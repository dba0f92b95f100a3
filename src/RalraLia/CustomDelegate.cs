namespace RalraLia
{
	// The delegate types the game passes around as callbacks.
	public class CustomDelegate
	{
		public delegate void void_None();
		public delegate void void_Bool(bool value);
		public delegate void void_String(string value);
		public delegate void void_ObjectArray(params object[] args);
		public delegate void void_Void(void_None callback);
		public delegate float float_None();
		public delegate int int_None();
	}
}
