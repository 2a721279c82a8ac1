/*
 * Manages three task slots. It reads each slot's row of AllTaskInfo.AllTasks and its completion
 * flag from PlayerPrefs, spawns a Task row per slot, and tests each task against the current run's
 * counters in GlobalGameData. For the AllGame task types, a running total is kept in PlayerPrefs
 * under the type's name, and this run's figure is added on top of it. RealTimeCheckTask reports at
 * most one newly met task per call and does not save totals. CheckTask saves the totals, completes
 * every met slot and schedules a replacement for it through Invoke by method name.
 */
using UnityEngine;

public class TaskManager : MonoBehaviour {

    public GameObject TaskObj;

    public Task[] Tasks;
    public GameObject ClearAll;

    /// <summary>
    /// Set when some slot holds that AllGame type. CreateTasks uses these flags to zero stale
    /// stored totals, and RefreshAllGameRun uses them to choose which totals to compute.
    /// </summary>
    private bool isRecordAllGameRun,isRecordAllGameBoostRun,isRecordAllGameHitCar,isRecordAllGameHitJingChe,isRecordAllGameHitDaKaChe,isRecordAllGameHitTank,
        isRecordAllGameHitByYunShi,isRecordAllGameHitLuZhang;

    /// <summary>
    /// Totals loaded from PlayerPrefs that exclude the current run. Checks add the run's counter to
    /// them but do not change them, so saving base plus current more than once in the same run does
    /// not count anything twice.
    /// </summary>
    private int AllGameRun, AllGameHitCar, AllGameBoostRun, AllGameHitJingChe, AllGameHitByYunShi, AllGameHitLuZhang;

    /// <summary>
    /// Holds -1 when the stored index has run past the end of AllTasks.
    /// </summary>
    public int[] CurTaskIndexes = new int[3] { 0, 1, 2 };//实时的index
    /// <summary>
    /// Mirrors the PlayerPrefs keys CurTaskState1 to CurTaskState3, where 1 means the slot's task
    /// is met.
    /// </summary>
    public int[] CurTaskStateIndexes = new int[3];//实时的state
    /// <summary>
    /// Set to 1 once RealTimeCheckTask has returned that slot, so each slot is reported only once.
    /// </summary>
    public int[] CurTaskStatePreIndexes = new int[3];//刷新之前的state
    
    // Use this for initialization
	void Start () {
        // Other code reaches this manager through GlobalGameData.CurTaskManager.
        GlobalGameData.CurTaskManager = this;

        // On first launch the three slots default to table rows 0, 1 and 2.
        if (!PlayerPrefs.HasKey("CurTask1"))
        {
            PlayerPrefs.SetInt("CurTask1", 0);
        }

        if (!PlayerPrefs.HasKey("CurTask2"))
        {
            PlayerPrefs.SetInt("CurTask2", 1);
        }

        if (!PlayerPrefs.HasKey("CurTask3"))
        {
            PlayerPrefs.SetInt("CurTask3", 2);
        }


        CurTaskIndexes[0]=PlayerPrefs.GetInt("CurTask1",0);
        CurTaskIndexes[1] = PlayerPrefs.GetInt("CurTask2", 1);
        CurTaskIndexes[2] = PlayerPrefs.GetInt("CurTask3", 2);

        // An index at or past the table length means the tasks have run out. For example, with 20
        // rows a stored 20 becomes -1, which shows the clear-all text.
        if (CurTaskIndexes[0] >= AllTaskInfo.AllTasks.GetLength(0))
        {
            CurTaskIndexes[0] = -1;
        }

        if (CurTaskIndexes[1] >= AllTaskInfo.AllTasks.GetLength(0))
        {
            CurTaskIndexes[1] = -1;
        }

        if (CurTaskIndexes[2] >= AllTaskInfo.AllTasks.GetLength(0))
        {
            CurTaskIndexes[2] = -1;
        }



        CurTaskStateIndexes[0] = PlayerPrefs.GetInt("CurTaskState1", 0);
        CurTaskStateIndexes[1] = PlayerPrefs.GetInt("CurTaskState2", 0);
        CurTaskStateIndexes[2] = PlayerPrefs.GetInt("CurTaskState3", 0);


        // ClearAll is shown by scale 1 with animation 0 or 1, because Random.Range on ints
        // excludes its upper bound. Otherwise it is hidden by scale 0.
        if (CurTaskIndexes[0] == -1 && CurTaskIndexes[1] == -1 && CurTaskIndexes[2] == -1)
        {
            ClearAll.transform.localScale = new Vector3(1, 1, 1);
            
            PackedSprite animator = ClearAll.GetComponent<PackedSprite>();
            animator.PlayAnim(Random.Range(0,2));
        }
        else
        {
            ClearAll.transform.localScale = new Vector3(0, 0, 0);
        }

        CurTaskStatePreIndexes[0] = CurTaskStatePreIndexes[1] = CurTaskStatePreIndexes[2] = 0;

        CreateTasks();
        // Deactivates the manager and every row just created. Each row's OnEnable slide-in then
        // plays again when the object is reactivated.
        gameObject.SetActiveRecursively(false);
	}

    public void ResetCurTaskPreState()
    {
        CurTaskStatePreIndexes[0] = CurTaskStatePreIndexes[1] = CurTaskStatePreIndexes[2] = 0;
    }
	
	// Update is called once per frame
	void Update () {
        
	}

    void CreateTasks()
    {
        // Tasks and CurTaskIndexes need at least as many entries as TaskPositions3.
        for (int i = 0; i < AllTaskInfo.TaskPositions3.Length; i++)
        {
            GameObject taskObj = Instantiate(TaskObj, Vector3.zero, Quaternion.identity) as GameObject;
            Tasks[i] = taskObj.GetComponent<Task>();
            Tasks[i].transform.parent = transform;
            // Rows start at x = -150 and are spaced 0.1 apart on z by slot.
            Tasks[i].transform.localPosition = new Vector3(-150, AllTaskInfo.TaskPositions3[i], 0.1f * (i+1));

            if (CurTaskIndexes[i] == -1)
            {
                Tasks[i].SetUpTask(CurTaskIndexes[i], i,string.Empty);
            }
            else
            {
                // Column 4 is the task type. Each AllGame type loads its stored total and shows it
                // as progress. Distance types append the suffix string and count types do not.
                if (((int)AllTaskInfo.AllTasks[CurTaskIndexes[i], 4]) == (int)eTaskType.AllGameRun)
                {
                    isRecordAllGameRun = true;

                    AllGameRun = PlayerPrefs.GetInt("AllGameRun",0);
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i, AllTaskInfo.AllGameRunCurStateStringPre + AllGameRun + AllTaskInfo.AllGameRunCurStateStringSub);
                }
                else if (((int)AllTaskInfo.AllTasks[CurTaskIndexes[i], 4]) == (int)eTaskType.AllGameBoostRun)
                {
                    isRecordAllGameBoostRun = true;

                    AllGameBoostRun = PlayerPrefs.GetInt("AllGameBoostRun",0);
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i, AllTaskInfo.AllGameRunCurStateStringPre + AllGameBoostRun + AllTaskInfo.AllGameRunCurStateStringSub);
                }
                else if (((int)AllTaskInfo.AllTasks[CurTaskIndexes[i], 4]) == (int)eTaskType.AllGameHitCar)
                {
                    isRecordAllGameHitCar = true;

                    AllGameHitCar = PlayerPrefs.GetInt("AllGameHitCar",0);
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i, AllTaskInfo.AllGameRunCurStateStringPre + AllGameHitCar);
                }
                else if (((int)AllTaskInfo.AllTasks[CurTaskIndexes[i], 4]) == (int)eTaskType.AllGameHitJingChe)
                {
                    isRecordAllGameHitJingChe = true;

                    AllGameHitJingChe = PlayerPrefs.GetInt("AllGameHitJingChe",0);
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i, AllTaskInfo.AllGameRunCurStateStringPre + AllGameHitJingChe);
                }
                else if (((int)AllTaskInfo.AllTasks[CurTaskIndexes[i], 4]) == (int)eTaskType.AllGameHitByYunShi)
                {
                    isRecordAllGameHitByYunShi = true;

                    AllGameHitByYunShi = PlayerPrefs.GetInt("AllGameHitByYunShi", 0);
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i, AllTaskInfo.AllGameRunCurStateStringPre + AllGameHitByYunShi);
                }
                else if (((int)AllTaskInfo.AllTasks[CurTaskIndexes[i], 4]) == (int)eTaskType.AllGameHitLuZhang)
                {
                    isRecordAllGameHitLuZhang = true;

                    AllGameHitLuZhang = PlayerPrefs.GetInt("AllGameHitLuZhang", 0);
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i, AllTaskInfo.AllGameRunCurStateStringPre + AllGameHitLuZhang);
                }
                else
                {
                    Tasks[i].SetUpTask(CurTaskIndexes[i], i,string.Empty);
                }
            }
        }

        // A total whose type no slot holds is reset to 0, so a figure left over from an earlier
        // task cannot carry into a later one.
        if (!isRecordAllGameRun && PlayerPrefs.GetInt("AllGameRun", 0) != 0)
        {
            PlayerPrefs.SetInt("AllGameRun", 0);
        }

        if (!isRecordAllGameBoostRun && PlayerPrefs.GetInt("AllGameBoostRun", 0) != 0)
        {
            PlayerPrefs.SetInt("AllGameBoostRun", 0);
        }

        if (!isRecordAllGameHitCar && PlayerPrefs.GetInt("AllGameHitCar", 0) != 0)
        {
            PlayerPrefs.SetInt("AllGameHitCar", 0);
        }

        if (!isRecordAllGameHitJingChe && PlayerPrefs.GetInt("AllGameHitJingChe", 0) != 0)
        {
            PlayerPrefs.SetInt("AllGameHitJingChe", 0);
        }

        if (!isRecordAllGameHitByYunShi && PlayerPrefs.GetInt("AllGameHitByYunShi", 0) != 0)
        {
            PlayerPrefs.SetInt("AllGameHitByYunShi", 0);
        }

        if (!isRecordAllGameHitLuZhang && PlayerPrefs.GetInt("AllGameHitLuZhang", 0) != 0)
        {
            PlayerPrefs.SetInt("AllGameHitLuZhang", 0);
        }
    }

    /// <summary>
    /// Returns 0 when the task is not met, or when in the guide or for an empty slot. Otherwise it
    /// returns 1 or 2, which matches the row's box count as set up by SetUpTask.
    /// </summary>
    public int CheckSingleTask(int index,bool isIncludeAllTypeTask)
    {
        if (GlobalGameData.IsInGuide)
        {
            return 0;
        }

        if (index == -1)
        {
            return 0;
        }

        // Column 5 is the requirement. Distances are compared after multiplying by 10, so a
        // CurrentRunDistance of 12.5 is tested as 125.
        int theTaskRequireCount = (int)AllTaskInfo.AllTasks[index, 5];

        switch((int)AllTaskInfo.AllTasks[index,4])
        {
            case (int)eTaskType.OneGameRun://本局里跑够几米
                if (GlobalGameData.CurrentRunDistance*10 < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OneGameBoostRun://本局中起飞累计跑够几米
                if (GlobalGameData.ThisTimeOneTimeBoostRunDistance*10 < theTaskRequireCount) {  return 0; }
                break;
            case (int)eTaskType.OneGameCoin://本局收集金币N个
                if (GlobalGameData.ThisTimeCoin < theTaskRequireCount) {  return 0; }
                break;
            case (int)eTaskType.OneGameHitCar://撞上汽车N辆
                if (GlobalGameData.ThisTimeHitCarCount < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OneGameHitYunChaoChe://撞到运钞车N辆
                if (GlobalGameData.ThisTimeHitYunChaoCheCount < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OneGameHitJingChe://撞到警车N辆
                if (GlobalGameData.ThisTimeHitJingCheCount < theTaskRequireCount) { return 0; }
                break;
            // AllGame cases count only when isIncludeAllTypeTask is true, and compare the stored
            // total plus this run's figure.
            case (int)eTaskType.AllGameRun://累计跑够几米
                if (!isIncludeAllTypeTask) { return 0; }
                int totalRun = AllGameRun + (int)(GlobalGameData.CurrentRunDistance * 10);
                if (totalRun < theTaskRequireCount) { return 0; }
                break;
            // Unlike OneGameBoostRun, this total adds ThisTimeBoostRunDistance rather than
            // ThisTimeOneTimeBoostRunDistance.
            case (int)eTaskType.AllGameBoostRun://累计起飞跑够几米
                if (!isIncludeAllTypeTask) { return 0; }
                int totalBoostRun = AllGameBoostRun + (int)(GlobalGameData.ThisTimeBoostRunDistance * 10);
                if (totalBoostRun < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.AllGameHitCar://累计撞到N辆汽车
                if (!isIncludeAllTypeTask) { return 0; }
                int totalHitCar = AllGameHitCar + GlobalGameData.ThisTimeHitCarCount;
                if (totalHitCar < theTaskRequireCount) { return 0; }
                break;
             case (int)eTaskType.AllGameHitByYunShi://累计被陨石撞到N次
                if (!isIncludeAllTypeTask) { return 0; }
                int totalHitByYunShi = AllGameHitByYunShi + GlobalGameData.ThisTimeHitByYunShiCount;
                if (totalHitByYunShi < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.AllGameHitJingChe://累计撞到N辆警车
                if (!isIncludeAllTypeTask) { return 0; }
                int totalHitJingChe = AllGameHitJingChe + GlobalGameData.ThisTimeHitJingCheCount;
                if (totalHitJingChe < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.AllGameHitLuZhang://累计撞到N个路障
                if (!isIncludeAllTypeTask) { return 0; }
                int totalHitLuZhang = AllGameHitLuZhang + GlobalGameData.ThisTimeHitLuZhangCount;
                if (totalHitLuZhang < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.NoHitRun://不撞上除了空车，路障，卡车以外的车跑够多少米
                if (GlobalGameData.ThisTimeNoHitRunDistance*10 < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.ComboHit://连击数大于多少
                if (GlobalGameData.ThisTimeCombo < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OwnCoin://游戏里拥有的金币数
                if (GlobalGameData.TotalCoin < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.EscapeFromUFO://逃脱UFO追击
                if (GlobalGameData.ThisTimeEscapeUFOCount < theTaskRequireCount) { return 0; }
                break;
            // For this type, column 5 holds a car type that must equal the current one exactly.
            case (int)eTaskType.UseCar://使用本关任务中提到的车
                if ((int)GlobalGameData.CurrentCarType != theTaskRequireCount) { return 0; }
                break;
            // Has no condition, so it is met whenever it is checked. The same applies to any type
            // value with no case in this switch.
            case (int)eTaskType.UpgradeCarFull://升级任意一辆车至满级
                break;
            case (int)eTaskType.UseItemFuHuo://复活
                if (!GlobalGameData.IsUsedFuHuo) { return 0; }
                break;
            case (int)eTaskType.DestroyDaKaChe://击毁大卡车数量
                if (GlobalGameData.ThisTimeHitDaKaCheCount < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.DestroyTank://摧毁坦克数量
                if (GlobalGameData.ThisTimeHitTankCount < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OneGamePressCar://一局里空中压车
                if (GlobalGameData.ThisTimeJumpPressCar < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OneGameJumpTime://一局里起飞次数
                if (GlobalGameData.ThisTimeJumpTime < theTaskRequireCount) { return 0; }
                break;
            case (int)eTaskType.OneGameJumpCar:
                if (!GlobalGameData.FlyDead) { return 0; }
                break;
        }

        int newTaskState = 0;

        // A second box type of 0 means one box, so the result is 1. Any other value gives 2.
        if ((int)AllTaskInfo.AllTasks[index, 1] == 0)
        {
            newTaskState = 1;
        }
        else
        {
            newTaskState = 2;
        }

        return newTaskState;
    }

    /// <summary>
    /// With isRecord true the totals are also written to PlayerPrefs. With false only the row texts
    /// change. Totals for types that are not being recorded stay 0 here.
    /// </summary>
    public void RefreshAllGameRun(bool isRecord)
    {
        if (GlobalGameData.IsInGuide)
        {
            return;
        }

        int totalRun = 0;
        int totalHitCar = 0;
        int totalBoostRun = 0;
        int totalHitJingChe = 0;
        int totalHitByYunShi = 0;
        int totalHitLuZhang = 0;

        if (isRecordAllGameRun)
        {
            totalRun = AllGameRun + (int)(GlobalGameData.CurrentRunDistance * 10);
            if (isRecord) { PlayerPrefs.SetInt("AllGameRun", totalRun); }
        }

        if (isRecordAllGameHitCar)
        {
            totalHitCar = AllGameHitCar + GlobalGameData.ThisTimeHitCarCount;
            if (isRecord) { PlayerPrefs.SetInt("AllGameHitCar", totalHitCar); }
        }

        if (isRecordAllGameBoostRun)
        {
            totalBoostRun = AllGameBoostRun + (int)(GlobalGameData.ThisTimeBoostRunDistance*10);
            if (isRecord) { PlayerPrefs.SetInt("AllGameBoostRun",totalBoostRun); }
        }

        if (isRecordAllGameHitJingChe)
        {
            totalHitJingChe = AllGameHitJingChe + GlobalGameData.ThisTimeHitJingCheCount;
            if (isRecord) { PlayerPrefs.SetInt("AllGameHitJingChe", totalHitJingChe); }
        }

        if (isRecordAllGameHitByYunShi)
        {
            totalHitByYunShi = AllGameHitByYunShi + GlobalGameData.ThisTimeHitByYunShiCount;
            if (isRecord) { PlayerPrefs.SetInt("AllGameHitByYunShi", totalHitByYunShi); }
        }

        if (isRecordAllGameHitLuZhang)
        {
            totalHitLuZhang = AllGameHitLuZhang + GlobalGameData.ThisTimeHitLuZhangCount;
            if (isRecord) { PlayerPrefs.SetInt("AllGameHitLuZhang", totalHitLuZhang); }
        }

        // Updates the progress text of each non-empty row whose type has a branch below. Rows of
        // other types keep their text.
        for (int i = 0; i < Tasks.Length; i++)
        {
            if (Tasks[i].Index == -1)
            {
                continue;
            }

            if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.AllGameRun)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + totalRun + AllTaskInfo.AllGameRunCurStateStringSub);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.AllGameBoostRun)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + totalBoostRun + AllTaskInfo.AllGameRunCurStateStringSub);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.AllGameHitCar)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + totalHitCar);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.AllGameHitJingChe)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + totalHitJingChe);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.AllGameHitByYunShi)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + totalHitByYunShi);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.AllGameHitLuZhang)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + totalHitLuZhang);
            }
            

            
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameRun)
            {
                // One-game types show only the current run's figure, using the same distance
                // scaling by 10 as CheckSingleTask.
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + (int)(GlobalGameData.CurrentRunDistance * 10) + AllTaskInfo.AllGameRunCurStateStringSub);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameBoostRun)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + (int)(GlobalGameData.ThisTimeOneTimeBoostRunDistance * 10) + AllTaskInfo.AllGameRunCurStateStringSub);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameCoin)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeCoin);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameHitCar)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeHitCarCount);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameHitYunChaoChe)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeHitYunChaoCheCount);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameHitJingChe)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeHitJingCheCount);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.NoHitRun)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + (int)(GlobalGameData.ThisTimeNoHitRunDistance*10) + AllTaskInfo.AllGameRunCurStateStringSub);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.EscapeFromUFO)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeEscapeUFOCount);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.DestroyDaKaChe)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeHitDaKaCheCount);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.DestroyTank)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeHitTankCount);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGameJumpTime)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeJumpTime);
            }
            else if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 4] == (int)eTaskType.OneGamePressCar)
            {
                Tasks[i].RefreshDesc2(AllTaskInfo.AllGameRunCurStateStringPre + GlobalGameData.ThisTimeJumpPressCar);
            }


        }
    }


    public Task RealTimeCheckTask()
    {
        if (GlobalGameData.IsInGuide)
        {
            return null;
        }

        // Once all three slots have been reported, the call returns straight away and the text
        // refresh below is skipped.
        if (CurTaskStatePreIndexes[0] == 1 && CurTaskStatePreIndexes[1] == 1 && CurTaskStatePreIndexes[2] == 1)
        {
            return null;
        }

        for (int i = 0; i < Tasks.Length; i++)
        {

            if (CurTaskStatePreIndexes[i] == 1)
            {
                continue;
            }

            // A slot already marked met, for example one restored from PlayerPrefs, is returned
            // before any counters are tested.
            if (CurTaskStateIndexes[i] == 1)//过关但没有弹出过提示的任务优先弹出
            {
                CurTaskStatePreIndexes[i] = 1;

                return Tasks[i];


            }
            else
            {
                int newState = CheckSingleTask(Tasks[i].Index,true);

                if (newState > 0)
                {
                    // Persisting the flag makes CheckTask treat the slot as complete without
                    // testing it again.
                    CurTaskStatePreIndexes[i] = CurTaskStateIndexes[i] = 1;

                    PlayerPrefs.SetInt("CurTaskState" + (i+1).ToString(), 1);

                    return Tasks[i];
                }
            }

                
            
        }


        // Progress text is refreshed only on calls that report nothing.
        RefreshAllGameRun(false);

        return null;
    }

    /// <summary>
    /// Returns the total delay, in seconds, before the last scheduled replacement runs.
    /// </summary>
    public float CheckTask()
    {
        if (GlobalGameData.IsInGuide)
        {
            return 0.0f;
        }

        int callCount = 0;
        float delayBase = 0.0f;

        // Totals are saved first, so the stored counts include this run before the slots are
        // replaced.
        RefreshAllGameRun(true);

        int addCount = 0;

        for (int i = 0; i < Tasks.Length; i++)
        {
            
            int checkState =0;

            // Slots flagged in PlayerPrefs take their box count from column 1 instead of being
            // tested again.
            if (PlayerPrefs.GetInt("CurTaskState" + (i + 1).ToString(), 0) == 1)
            {
                if ((int)AllTaskInfo.AllTasks[Tasks[i].Index, 1] == 0)
                {
                    checkState = 1;
                }
                else
                {
                    checkState = 2;
                }
            }
            else
            {
                checkState=CheckSingleTask(Tasks[i].Index,true);
            }

            if (checkState > 0)
            {
                addCount += checkState;

                Tasks[i].CompleteTask(delayBase);
                callCount += checkState;
                // Adds 2.5 s per box plus 0.2 s, which matches the slide-out time in CompleteTask.
                // Example: slot 0 with two boxes and slot 2 with one box. Slot 0 starts at 0 and
                // is replaced at 5.2 s. Slot 2 opens its box at 5.4 s and is replaced at 7.9 s.
                delayBase += (checkState * 2.5f + 0.2f);
                
                // The method name is built from the slot number, so only LaterCreateNewTask0,
                // LaterCreateNewTask1 and LaterCreateNewTask2 can be called.
                Invoke("LaterCreateNewTask" + i, delayBase);
            }


        }

        return delayBase;
    }

    /// <summary>
    /// Shows the complete marker on slots that RealTimeCheckTask has already reported.
    /// </summary>
    public void SetTaskCompleteState()
    {
        for(int i=0;i<CurTaskStatePreIndexes.Length;i++)
        {
            if (CurTaskStatePreIndexes[i] == 1)
            {
                Tasks[i].SetComplete(true);
            }
        }
    }

    
    /// <summary>
    /// Finds the smallest index of 3 or more that is greater than all three current indexes. A -1
    /// slot never blocks it. Example: slots 4, 7 and -1 give 8. The finished slot's index is still
    /// in CurTaskIndexes at this point, so the result always lies past it.
    /// </summary>
    int GetNextTaskIndex()
    {
        int curIndex = 3;
        while (true)
        {
            if (curIndex > CurTaskIndexes[0] && curIndex > CurTaskIndexes[1] && curIndex > CurTaskIndexes[2])
            {
                break;
            }
            else
            {
                curIndex++;
            }
        }

        print("Next Task Index:" + curIndex);

        print("TaskCount: " + AllTaskInfo.AllTasks.GetLength(0));

        return curIndex;
    }

    void LaterCreateNewTask0()
    {
        LaterCreateNewTask(0, GetNextTaskIndex());
    }

    void LaterCreateNewTask1()
    {
        LaterCreateNewTask(1, GetNextTaskIndex());
    }

    void LaterCreateNewTask2()
    {
        LaterCreateNewTask(2, GetNextTaskIndex());
    }

    void LaterCreateNewTask(int posIndex,int taskIndex)
    {
        // Writes the new index and state to PlayerPrefs before clamping, so the stored value can
        // exceed the table length. Start and the reload below turn such a value into -1.
        PlayerPrefs.SetInt("CurTask" + (posIndex+1).ToString(), taskIndex);
        PlayerPrefs.SetInt("CurTaskState" + (posIndex + 1).ToString(), 0);
        CurTaskStateIndexes[posIndex] = 0;


        if (taskIndex >= AllTaskInfo.AllTasks.GetLength(0))
        {
            taskIndex = -1;
        }

        GameObject taskObj = Instantiate(TaskObj, Vector3.zero, Quaternion.identity) as GameObject;
        // A freshly instantiated row replaces the slot's entry in Tasks.
        Tasks[posIndex] = taskObj.GetComponent<Task>();
        Tasks[posIndex].transform.parent = transform;
        Tasks[posIndex].transform.localPosition = new Vector3(-150, AllTaskInfo.TaskPositions3[posIndex], 0.1f * (posIndex + 1));

        CurTaskIndexes[posIndex] = taskIndex;

        if (taskIndex == -1)
        {
            Tasks[posIndex].SetUpTask(taskIndex, posIndex,string.Empty);

            

            // Reloads and clamps all three slots to decide whether every slot has run out, in
            // which case ClearAll is shown.
            CurTaskIndexes[0] = PlayerPrefs.GetInt("CurTask1", 0);
            CurTaskIndexes[1] = PlayerPrefs.GetInt("CurTask2", 1);
            CurTaskIndexes[2] = PlayerPrefs.GetInt("CurTask3", 2);

            if (CurTaskIndexes[0] >= AllTaskInfo.AllTasks.GetLength(0))
            {
                CurTaskIndexes[0] = -1;
            }

            if (CurTaskIndexes[1] >= AllTaskInfo.AllTasks.GetLength(0))
            {
                CurTaskIndexes[1] = -1;
            }

            if (CurTaskIndexes[2] >= AllTaskInfo.AllTasks.GetLength(0))
            {
                CurTaskIndexes[2] = -1;
            }

            if (CurTaskIndexes[0] == -1 && CurTaskIndexes[1] == -1 && CurTaskIndexes[2] == -1)
            {
                ClearAll.transform.localScale = new Vector3(1, 1, 1);

                PackedSprite animator = ClearAll.GetComponent<PackedSprite>();
                animator.DoAnim(Random.Range(0, 2));
            }
        }
        else
        {
            // A new AllGame task starts its total at zero and turns recording on, so it counts
            // only progress made from now on.
            if ((int)AllTaskInfo.AllTasks[taskIndex, 4] == (int)eTaskType.AllGameRun)
            {
                PlayerPrefs.SetInt("AllGameRun", 0);
                AllGameRun = 0;
                isRecordAllGameRun = true;
            }
            else if ((int)AllTaskInfo.AllTasks[taskIndex, 4] == (int)eTaskType.AllGameBoostRun)
            {
                PlayerPrefs.SetInt("AllGameBoostRun", 0);
                AllGameBoostRun = 0;
                isRecordAllGameBoostRun = true;
            }
            else if ((int)AllTaskInfo.AllTasks[taskIndex, 4] == (int)eTaskType.AllGameHitCar)
            {
                
                PlayerPrefs.SetInt("AllGameHitCar", 0);
                AllGameHitCar = 0;
                isRecordAllGameHitCar = true;
            }

            else if ((int)AllTaskInfo.AllTasks[taskIndex, 4] == (int)eTaskType.AllGameHitByYunShi)
            {
                PlayerPrefs.SetInt("AllGameHitByYunShi", 0);
                AllGameHitByYunShi = 0;
                isRecordAllGameHitByYunShi = true;
            }
            else if ((int)AllTaskInfo.AllTasks[taskIndex, 4] == (int)eTaskType.AllGameHitJingChe)
            {
                PlayerPrefs.SetInt("AllGameHitJingChe", 0);
                AllGameHitJingChe = 0;
                isRecordAllGameHitJingChe = true;
            }
            else if ((int)AllTaskInfo.AllTasks[taskIndex, 4] == (int)eTaskType.AllGameHitLuZhang)
            {
                PlayerPrefs.SetInt("AllGameHitLuZhang", 0);
                AllGameHitLuZhang = 0;
                isRecordAllGameHitLuZhang = true;
            }

            else
            {
            }

            Tasks[posIndex].SetUpTask(taskIndex, posIndex,string.Empty);
        }
        
    }
}
