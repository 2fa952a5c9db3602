/*
 * Builds an immediate-mode menu with three selection grids. The first picks a facial expression by
 * zeroing every listed blend shape except the chosen one. The second moves the viewer transform
 * between two poses. The third picks a motion entry whose numbers are written into Animator
 * parameters. That grid shows only a slice of the motion table, chosen from the last played entry,
 * so the choices offered depend on what ran before. A reset button disables the animator's object
 * and, one second later, re-enables it and replays the first entry.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class FaceGui
{
	public string Name;	
	public int Index;
	public float Weight;

	/// <summary>
	/// Parameter order is name, index, weight, while fields are assigned in a different order.
	/// </summary>
	public FaceGui(string _name, int _index, float _weight){
		Name = _name;
		Weight = _weight;
		Index = _index;
	}
}

[System.Serializable]
public class UserPositon
{
	public string Name;
	public Vector3 Position;
	public Vector3 Rotate;

	/// <summary>
	/// Position is later set as the world position; Rotate is passed as Euler angles to
	/// Transform.Rotate.
	/// </summary>
	public UserPositon(string _name, Vector3 _position, Vector3 _rotate){
		Name = _name;
		Position = _position;
		Rotate = _rotate;
	}
}

[System.Serializable]
public class JalbevikMotionTest
{
	public string Name;
	public int SceneNo;
	public int SequenceNo;
	public int LocatorType;
	public int MoveCount;
	public bool Sleeping;

	/// <summary>
	/// setJalbevikMotion copies these into Animator parameters; Sleeping also decides which viewer
	/// pose is required.
	/// </summary>
	public JalbevikMotionTest(string _name, int _sceneNo, int _sequenceNo, int _locatorType, int _moveCount, bool sleeping){
		Name = _name;
		SceneNo = _sceneNo;
		SequenceNo = _sequenceNo;
		LocatorType = _locatorType;
		MoveCount = _moveCount;
		Sleeping = sleeping;
	}
}

public class gui : MonoBehaviour
{
	/// <summary>
	/// Values double as indexes into UserPositonList, so Front must stay entry 0 and Sleep entry 1.
	/// </summary>
	enum UserPositionType {
		Front,
		Sleep
	}

	public SkinnedMeshRenderer SkinFace;	
	public Transform UserTransform;
	public Animator JalbevikAnimator;

	[SerializeField]
	public JalbevikMotionTest[] JalbevikMotionList = new JalbevikMotionTest[]
	{
		new JalbevikMotionTest("正面・後ろ手 (正面)" , 1, 2, 7, 0, false),
		new JalbevikMotionTest("首かしげ"           , 1, 3, 17, 0, false),
		new JalbevikMotionTest("正面・後ろ手 (見下ろし) " , 1, 4, 7, 0, true),
		new JalbevikMotionTest("耳かき中"            , 4, 0, 27, 0, true),
		new JalbevikMotionTest("吐息"               , 3, 0, 30, 0, true),
		new JalbevikMotionTest("耳かき汎用"          , 2, 0, 27, 0, true),
		new JalbevikMotionTest("上を向いた時"        , 12, 0, 13, 0, true),
		new JalbevikMotionTest("動いちゃダメだよ 1回目" , 10, 0, 13, 0, false),
		new JalbevikMotionTest("動いちゃダメだよ 2,3回目" , 10, 0, 13, 1, false),
		new JalbevikMotionTest("動いちゃダメだよ 4回目以降" , 11, 0, 13, 3, false),
		new JalbevikMotionTest("耳かき終了 (正面)" , 6, 0, 7, 0, false),
		new JalbevikMotionTest("耳かき終了 (見下ろし)" , 6, 0, 7, 0, true),
		new JalbevikMotionTest("コンティニュー (正面)" , 7, 0, 7, 0, false),
		new JalbevikMotionTest("コンティニュー (見下ろし)" , 7, 0, 7, 0, true),
		new JalbevikMotionTest("ゲーム終了 (正面)"  , 9, 0, 20, 0, false),
		new JalbevikMotionTest("ゲーム終了 (見下ろし)" , 9, 0, 20, 0, true),
		new JalbevikMotionTest("もう一度耳かき (正面)" , 8, 0, 7, 0, false),
		new JalbevikMotionTest("もう一度耳かき (見下ろし)" , 8, 0, 7, 0, true),
	};

	[SerializeField]
	public FaceGui[] FaceGuiList = new FaceGui[]
	{
		new FaceGui("ノーマル" , 0 , 100.0f),
		new FaceGui("笑い"    , 1 , 100.0f),
		new FaceGui("ふくれ"  , 2 , 100.0f),
		new FaceGui("微笑み"  , 3 , 100.0f),
		new FaceGui("驚き"    , 4 , 100.0f),
		new FaceGui("怒り"    , 5 , 100.0f),
		new FaceGui("困り"    , 6 , 100.0f),
		new FaceGui("吹く"    , 7 , 100.0f),

		new FaceGui("口だけ笑い"  , 20, 100.0f),		
		new FaceGui("口だけ笑いMAX"  , 21, 100.0f),		
		new FaceGui("目と口の笑いMAX" , 22, 100.0f),		
	};

	[SerializeField]
	public UserPositon[] UserPositonList = new UserPositon[]
	{
		new UserPositon("正面", new Vector3(-2.160f, 0.000f, 0), new Vector3(90,0,0)),
		new UserPositon("膝枕", new Vector3(-4.075f, 0.163f, 0), new Vector3(-90,0,0)),
	};

	/// <summary>
	/// These selections persist between OnGUI calls. lastMotionName identifies the current motion by
	/// Name, so motion names must be unique for the lookup to find the right entry.
	/// </summary>
	int selFace = 0;
	int selPos = 0;
	string lastMotionName = "";
	/**
	 * 初期化処理
	 */
	void Start ()
	{
		initMotion();
	}

	/**
	 * メインループ
	 */
	void Update ()
	{
		
	}

	void OnGUI()
	{
		/**************************
		 * フェイスボタン処理
		 **************************/
		GUILayout.Label("表情");
		//モードリストを作る
		string[] modeDispList = new string[FaceGuiList.Length];
		int i = 0;
		foreach (FaceGui item in FaceGuiList)
		{
			modeDispList[i++] = item.Name;
		}
			
		int modeTmp = selFace;
		// Returns the clicked cell or the previous selection, so the change test below fires only
		// on a click.
		selFace = GUILayout.SelectionGrid(selFace, modeDispList, 4, "Toggle");
		int selBlend = FaceGuiList [selFace].Index;
		//モードチェンジ時
		if (modeTmp != selFace)
		{
			foreach (FaceGui item in FaceGuiList)
			{
				// Example: picking the entry with index 1 gives shape 1 weight 100 and sets shapes
				// 0, 2 to 7 and 20 to 22 to 0.
				SkinFace.SetBlendShapeWeight(item.Index,  selBlend == item.Index ? item.Weight : 0);
			}
		}	

		GUILayout.Space(10);
		GUILayout.Label("ユーザ位置");
		//モードリストを作る
		modeDispList = new string[UserPositonList.Length];
		i = 0;
		foreach (UserPositon item in UserPositonList)
		{
			modeDispList[i++] = item.Name;
		}
			
		modeTmp = selPos;
		selPos = GUILayout.SelectionGrid(selPos, modeDispList, 2, "Toggle");
		//モードチェンジ時
		if (modeTmp != selPos)
		{
			UserPositionChange(UserPositonList[selPos]);
		}	

		GUILayout.Space(10);
		GUILayout.Label("モーション");
		int pos = 0;
		int end = 0;
		// The position of the last motion in the full table selects which slice is offered next. A
		// name not found gives -1, which matches no branch, so pos and end stay 0 and only the
		// first entry is shown.
		int searchIndex = seekIndexFromMotionName(JalbevikMotionList, lastMotionName);
		if (searchIndex == 0 || searchIndex == 1) {
			pos = 0;
			end = 2;
		} else if (searchIndex == 2) {
			pos = 2;
			end = 3;
		} else if (searchIndex == 3) {
			pos = 3;
			end = 11;
		} else if (searchIndex == 4 || searchIndex == 5) {
			pos = 3;
			end = 9;
		} else if (searchIndex == 6 || searchIndex == 7 || searchIndex == 8 || searchIndex == 9) {
			pos = 3;
			end = 3;
		} else if (searchIndex == 10 || searchIndex == 11) {
			pos = 10;
			end = 13;
		} else if (searchIndex == 12 || searchIndex == 13) {
			pos = 12;
			end = 17;
		} else if (searchIndex == 14 || searchIndex == 15) {
			pos = 14;
			end = 15;
		} else if (searchIndex == 16 || searchIndex == 17) {
			pos = 16;
			end = 17;
		} 
		//モードリストを作る
		var pickup = JalbevikMotionList.Skip(pos).Take(end - pos + 1).ToArray();
		modeDispList = new string[end - pos + 1];
		i = 0;
		foreach (JalbevikMotionTest item in pickup)
		{
			modeDispList[i++] = item.Name;
		}

		// Now an index within the slice. For entries 6 to 9 the slice is entry 3 alone, so this
		// returns -1 and no cell is highlighted.
		searchIndex = seekIndexFromMotionName(pickup, lastMotionName);
			
		// With -1 as the selection, the grid returns -1 until a cell is clicked, hence the check
		// below.
		int newIndex = GUILayout.SelectionGrid(searchIndex, modeDispList, 3, "Toggle");
		//モードチェンジ時
		if (0 <= newIndex)
		{
			JalbevikMotionTest jalbevikItem = pickup[newIndex];
			// Clicking the entry that is already current does nothing.
			if (lastMotionName != jalbevikItem.Name) {
				setJalbevikMotion(jalbevikItem);
				// The viewer is moved only when the entry's Sleeping flag disagrees with the
				// current pose.
				if ( (selPos == (int)UserPositionType.Sleep) != jalbevikItem.Sleeping) {
					UserPositionChange(UserPositonList[jalbevikItem.Sleeping ? (int)UserPositionType.Sleep : (int)UserPositionType.Front]);
					selPos = jalbevikItem.Sleeping ? (int)UserPositionType.Sleep : (int)UserPositionType.Front;
				}
				lastMotionName = jalbevikItem.Name;
			}
		}	

		GUILayout.Space(10);
		if (GUILayout.Button("モーションリセット", GUILayout.Width(200), GUILayout.Height(30)))
		{
			// Invoke finds ActiveJalbevik by its string name, so renaming that method stops the
			// object from being re-enabled.
			JalbevikAnimator.gameObject.SetActive(false);
			Invoke("ActiveJalbevik", 1.0f);
		}
	}

	void setJalbevikMotion(JalbevikMotionTest item) {
		JalbevikAnimator.SetInteger("Scene",item.SceneNo);
		JalbevikAnimator.SetInteger("Sequence",item.SequenceNo);
		JalbevikAnimator.SetInteger("MoveCount",item.MoveCount);
		JalbevikAnimator.SetBool("Sleeping",item.Sleeping);
		// LocatorChange fires and Locator is written only when the value differs, the same order
		// NoMoveBehaviour uses.
		int pos = JalbevikAnimator.GetInteger("Locator");
		if (pos != item.LocatorType)
		{
			JalbevikAnimator.SetTrigger("LocatorChange");
			JalbevikAnimator.SetInteger("Locator",item.LocatorType);
		}
	}

	void UserPositionChange(UserPositon item) {
		UserTransform.position = item.Position;
		// Transform.Rotate adds these angles to the current rotation rather than replacing it.
		UserTransform.Rotate(item.Rotate);
	}

	void initMotion() {
		// Always starts from the first table entry and syncs the viewer pose with its Sleeping
		// flag.
		JalbevikMotionTest item = JalbevikMotionList[0];
		setJalbevikMotion(item);
		if ( (selPos == (int)UserPositionType.Sleep) != item.Sleeping) {
			UserPositionChange(UserPositonList[item.Sleeping ? (int)UserPositionType.Sleep : (int)UserPositionType.Front]);
			selPos = item.Sleeping ? (int)UserPositionType.Sleep : (int)UserPositionType.Front;
		}
		lastMotionName = item.Name;
	}

	/// <summary>
	/// Linear scan that returns the index of the first entry with a matching name, or -1 when none
	/// matches.
	/// </summary>
	int seekIndexFromMotionName(JalbevikMotionTest[] pickup, string name) {
		int i = 0;
		int searchIndex = -1;
		foreach (JalbevikMotionTest item in pickup) {
			if (item.Name == name)
			{
				searchIndex = i;
				break;
			}
			i++;
		}
		return searchIndex;
	}

	void ActiveJalbevik() {
		JalbevikAnimator.gameObject.SetActive(true);
		initMotion();
	}
}
