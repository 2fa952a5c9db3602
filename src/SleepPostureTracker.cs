/*
 * Classifies the wearer's posture each frame from three raycasts out of the Cardboard head and
 * glides CardboardRoot to the head spot object for that posture. A changed posture records the
 * start time and the start and end positions; later frames interpolate over HeadMoveSpanTime and,
 * once it has passed, snap to the end and commit the posture. A StartTime of -1 marks that no move
 * is running.
 */
using System;
using UnityEngine;

public class SleepPostureTracker : MonoBehaviour
{
    public GlobalSettings GlobalSettingsData;

    // CardboardRoot、HeadSpot_SleepDown、HeadSpot_SleepSide、HeadSpot_SleepUp、HeadSpot_Sitのインスタンス化
    public GameObject HeadSpotSleepDown; //寝姿勢(横を下にして寝る)
    public GameObject HeadSpotSleepSide; //寝姿勢(横を向いて寝る)
    public GameObject HeadSpotSleepUp; //寝姿勢(仰向けに寝る)
    public GameObject HeadSpotSit; //座り姿勢
    public GameObject CardboardRoot; //視線ルート

    /// <summary>
    /// Values are separate bits so the two mask members can group them: the two side postures form
    /// Correct_Sleep_Mask, and face-up and face-down form Illegal_Sleep_Mask.
    /// </summary>
    public enum SleepPosture
    {
        None = -1,
        Sit = 2, 
        Horizontal_Right_Sleep = 4, 
        Horizontal_Left_Sleep = 8, 
        Vertical_UpSleep = 16, 
        Vertical_downsleep = 32, 
        Correct_Sleep_Mask = (Horizontal_Right_Sleep|Horizontal_Left_Sleep), 
        Illegal_Sleep_Mask = (Vertical_UpSleep|Vertical_downsleep),
    }

    /// <summary>
    /// _LastPosture is the posture of the last finished move and is what Posture returns;
    /// _NextPosture is the target of the move in progress, or None.
    /// </summary>
    private SleepPosture _LastPosture;
    private SleepPosture _NextPosture;

    private Vector3 StartPosition; // 要するに、移動開始地点
    private Vector3 EndPosition; // 要するに、移動終了地点
    private double StartTime; // 移動開始時間

    public SleepPosture Posture
    {
        get { return _LastPosture; }
    }

    void Awake()
    {
        initParameters();
    }

    // Use this for initialization
    void Start ()
    {
        initParameters();
    }	

	// Update is called once per frame
	void Update ()
    {
        UpdateTracking();
    }

    /// <summary>
    /// Runs from both Awake and Start, each time cancelling any move and placing the root at the
    /// sitting spot.
    /// </summary>
    private void initParameters()
    {
        StartTime = -1.0;
        _LastPosture = SleepPosture.Sit;
        _NextPosture = SleepPosture.None;


        // ***** 最初の位置へ移動 *****
        CardboardRoot.transform.position = HeadSpotSit.transform.position;
    }

    private void UpdateTracking()
    {
        if (Cardboard.Controller == null
        || Cardboard.Controller.Head == null)
        {
            Debug.LogError("***** Can not get the Cardboard's Head Object. *****");
            return;
        }
        CardboardHead targetObj = Cardboard.Controller.Head;

        bool isUpHitAria = false;
        bool isForwardHitAria = false;
        bool isSideHitAria = false;

        int mask;
        Ray ray;
        RaycastHit hit;

        // The crown ray follows the head's up axis and the other two its forward axis against
        // different layers; all three stop at 10 units.
        mask = LayerMask.GetMask("SleepCrownHitArea");
        ray = new Ray(targetObj.transform.position, targetObj.transform.up);
        isUpHitAria = Physics.Raycast(ray , out hit, 10, mask);

        mask = LayerMask.GetMask("SleepForwardHitArea");
        ray = new Ray(targetObj.transform.position, targetObj.transform.forward);
        isForwardHitAria = Physics.Raycast(ray , out hit, 10, mask);

        mask = LayerMask.GetMask("SleepSideHitArea");
        ray = new Ray(targetObj.transform.position, targetObj.transform.forward);
        isSideHitAria = Physics.Raycast(ray , out hit, 10, mask);

        bool isleftSide = false;
        if (isSideHitAria)
        {
            // hit here comes from the side ray, the last cast, so the tag is read from the side
            // area that was struck.
            isleftSide = hit.collider.gameObject.tag == "HeadLeft";
        }

        SleepPosture posture = SleepPosture.None;

        // A forward hit wins over the others; without it the crown ray decides between side and
        // face-up lying, and no crown hit at all means sitting.
        if (isForwardHitAria)
        {
            posture = SleepPosture.Vertical_downsleep;
        }
        else if (isUpHitAria)
        {
            if (isSideHitAria)
            {
                posture = isleftSide ? SleepPosture.Horizontal_Left_Sleep : SleepPosture.Horizontal_Right_Sleep;
            }
            else
            {
                posture = SleepPosture.Vertical_UpSleep;
            }
        }
        else
        {
            posture = SleepPosture.Sit;
        }


        // 姿勢変化するならならば、始点と終点をセットする
        if (_NextPosture != posture && posture != SleepPosture.None) // 状態が変わっていて、かつ空ではない
        {
            // 移動の予約
            _NextPosture = posture;
            StartTime = Time.timeSinceLevelLoad; // 移動開始時間
            // Starting from the current position lets a posture change in mid-move continue from
            // where the root is instead of jumping.
            StartPosition = CardboardRoot.transform.position;

            // 移動終了地点の決定
            EndPosition = HeadSpotSit.transform.position;
            switch (posture)
            {
                case SleepPosture.Sit:
                    EndPosition = HeadSpotSit.transform.position;
                    break;
                case SleepPosture.Horizontal_Right_Sleep:
                case SleepPosture.Horizontal_Left_Sleep:
                    EndPosition = HeadSpotSleepSide.transform.position;
                    break;
                case SleepPosture.Vertical_UpSleep:
                    EndPosition = HeadSpotSleepUp.transform.position;
                    break;
                case SleepPosture.Vertical_downsleep:
                    EndPosition = HeadSpotSleepDown.transform.position;
                    break;
            }
        }

        if (StartTime >= 0) // -1ではない
        {
            // Example: with HeadMoveSpanTime 2 and 0.5 seconds elapsed, prop is 0.25 and the root
            // sits a quarter of the way to EndPosition.
            float t = (float)(Time.timeSinceLevelLoad - StartTime);
            if (t > GlobalSettingsData.HeadMoveSpanTime)
            {
                CardboardRoot.transform.position = EndPosition;
                StartTime = -1.0;
                _LastPosture = _NextPosture;
                _NextPosture = SleepPosture.None;
            }
            else
            {
                float prop = t / GlobalSettingsData.HeadMoveSpanTime; // 時間による補完値
                CardboardRoot.transform.position = Vector3.Lerp(StartPosition, EndPosition, prop);
            }
        }
    }
}
