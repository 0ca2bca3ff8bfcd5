// Stand-in for UnityEngine.LayerMask: layer names come from a fixed table (the project's tag manager is not here).
// Builtin: 0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI; the game's: 8 GUI, 9 Items,
// 10 ImmovableGUI, 11 GameplayGUI.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "GUI";
			names[9] = "Items";
			names[10] = "ImmovableGUI";
			names[11] = "GameplayGUI";
		}

		private int mask;

		/// <summary>The layer number of a name in the table, -1 for an unknown name.</summary>
		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(names, layerName);
		}

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }
	}
}
