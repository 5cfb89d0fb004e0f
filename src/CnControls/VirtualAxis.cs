/*
 * Holds a float value under a name that can be changed.
 */
namespace CnControls
{
	public class VirtualAxis
	{
		public VirtualAxis(string name)
		{
			Name = name;
		}

		public string Name
		{
			get;
			set;
		}

		public float Value
		{
			get;
			set;
		}
	}
}
