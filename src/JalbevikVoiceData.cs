/*
 * A serialized table of voice lines in sheets of rows. Each row holds the line's numbers, a
 * binaural value, and the faces to show with their switch time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ------------------------------------------------------
// Jalbevikの声データ
// ------------------------------------------------------

public class JalbevikVoiceData : ScriptableObject {
	public List<Sheet> sheets = new List<Sheet>();

	[Serializable]
	public class Sheet {
		public List<Param> list = new List<Param>();
	}

	[Serializable]
	public class Param {
		public int no;
		public int scene;
		public int sequence;
		public int binaural;
		public int first;	// 再生開始時の顔
		public int second;	// timeの後の顔
		public float time;	// 顔を変える秒数、-1で変えない
	}
}
