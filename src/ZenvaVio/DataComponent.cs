namespace ZenvaVio {
	/// <summary>
	/// Base of components that only carry data.
	/// </summary>
	public class DataComponent : CustomBehaviour {
	}
}
