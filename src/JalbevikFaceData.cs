/*
 * A serialized table of face expressions in sheets of rows. Each row pairs a number with a blend
 * shape index and int flags for blinking and lip sync.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ------------------------------------------------------
// Jalbevikの顔表情データ
// ------------------------------------------------------

public class JalbevikFaceData : ScriptableObject {
	public List<Sheet> sheets = new List<Sheet>();

	[Serializable]
	public class Sheet {
		public List<Param> list = new List<Param>();
	}

	[Serializable]
	public class Param {
		public int No;
		public int BlendShapesIndex;
		public int EyeBlinkEnable;
		public int LipSyncEnable;
	}
}
