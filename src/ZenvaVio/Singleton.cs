namespace ZenvaVio {
	/// <summary>
	/// Plain object made on first use.
	/// </summary>
	public class Singleton<T> where T : class, new() {
		private static T s_instance;

		public static T instance {
			get {
				if (null == s_instance) { s_instance = new T(); }
				return s_instance;
			}
		}
	}
}
