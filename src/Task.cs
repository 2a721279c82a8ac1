/*
 * Shows one task row on screen. SetUpTask fills the text from a row of AllTaskInfo.AllTasks and
 * sets up or destroys the row's two reward boxes. OnEnable slides the row in. CompleteTask plays
 * the completion effect, opens each remaining box one after another and slides the row out. The
 * text sits on one line (DescSingle) or on two lines with a progress string (DescTwo_1 and
 * DescTwo_2), and RefreshDesc2 moves it from one layout to the other.
 */
using UnityEngine;

public class Task : MonoBehaviour {

    public SpriteText DescSingle, DescTwo_1, DescTwo_2, CoinRewards;
    public PackedSprite Complete;
    private float mPosY;
    public GameObject Mask;

    /// <summary>
    /// Row of AllTaskInfo.AllTasks shown here, or -1 for the all-tasks-cleared message.
    /// </summary>
    public int Index;
    /// <summary>
    /// Two box slots. SetUpTask destroys and nulls any slot whose type column is 0, so later code
    /// has to check for null.
    /// </summary>
    public OpenBox[] Boxes;

    public bool IsInitMove=true;

    // Use this for initialization
    void Start() {
        // The mask is made visible and then faded to alpha 0 over 0.1 s, timed in real time rather
        // than scaled time.
        Mask.renderer.enabled = true;
        iTween.ColorTo(Mask, iTween.Hash("a", 0f, "time", 0.1f, "islocal", true,"ignoretimescale",true));
    }
	
	// Update is called once per frame
	void Update () {
	}



    void OnEnable()
    {
        if (IsInitMove)
        {
            // Snaps to x = -150 and tweens local x to 0 over 0.5 s, independent of Time.timeScale,
            // on every enable while IsInitMove is set.
            transform.position = new Vector3(-150, transform.position.y,transform.position.z);
            iTween.MoveTo(this.gameObject, iTween.Hash("x",0, "time", 0.5f, "islocal", true,"ignoretimescale",true));
        }
    }

    public void SetUpTask(int index, int posIndex,string theDesc2)
    {
        Index = index;
        DescSingle.Text = string.Empty;
        DescTwo_1.Text = string.Empty;
        DescTwo_2.Text = string.Empty;

        int first_Box_Type;
        int second_Box_Type;

        // -1 shows the clear-all text with no boxes, so both slots are destroyed further down.
        if (index == -1)
        {
            DescSingle.Text = AllTaskInfo.ClearAllTask;
            DescTwo_1.Text = string.Empty;
            DescTwo_2.Text = string.Empty;

            first_Box_Type = 0;
            second_Box_Type = 0;
        }
        else
        {
            // Columns 0 and 1 hold the box types and column 2 the description. TaskManager reads
            // the type from column 4 and the required count from column 5.
            string theDesc = (string)AllTaskInfo.AllTasks[index,2];

            first_Box_Type = (int)AllTaskInfo.AllTasks[index,0];
            second_Box_Type = (int)AllTaskInfo.AllTasks[index,1];

            // The two-line layout is used only when a progress string is given. An empty theDesc2
            // keeps the description on DescSingle.
            if (theDesc != null && theDesc2.Length != 0)
            {
                DescTwo_1.Text = theDesc;
                DescTwo_2.Text = theDesc2;
            }
            else
            {
                DescSingle.Text = theDesc;
            }
        }


        mPosY = AllTaskInfo.TaskPositions3[posIndex];

        if (first_Box_Type != 0)
        {
            // Types are stored one higher than BoxType, and 0 means no box. For example, a stored
            // 2 becomes (BoxType)1.
            Boxes[0].SetBoxType((BoxType)(first_Box_Type - 1));
        }
        else
        {
            Destroy(Boxes[0].gameObject);
            Boxes[0] = null;
        }
        
        if (second_Box_Type != 0)
        {
            Boxes[1].SetBoxType((BoxType)(second_Box_Type - 1));
        }
        else
        {
            // The first box is shifted 8 local x units only when it survives and the second slot
            // is removed.
            if (Boxes[0] != null)
            {
                Boxes[0].transform.localPosition += new Vector3(8, 0, 0);
            }
            
            Destroy(Boxes[1].gameObject);
            Boxes[1] = null;
        }
    }

    public void RefreshDesc2(string theDesc2)
    {
        DescTwo_2.Text = theDesc2;

        // A row still on the single-line layout moves its text to DescTwo_1 here. Later calls then
        // only replace DescTwo_2.
        if (DescTwo_1.text.Length == 0)
        {
            DescTwo_1.Text = DescSingle.Text;
            DescSingle.Text = string.Empty;
        }
    }

    void OpenBox1()
    {
        // Boxes[0] must still exist, meaning its type was nonzero in SetUpTask.
        Boxes[0].Open(0);
    }

    void OpenBox2()
    {
        Boxes[1].Open(0);
    }


    public void CompleteTask(float delayBase)
    {
        DoShowComplete();

        // Example with delayBase 0 and two boxes: they open at 0.2 s and 2.7 s, and the row slides
        // out at 5.2 s. With one box it opens at 0.2 s and the slide starts at 2.7 s.
        float delay=0.2f+delayBase;

        for (int i = 0; i < Boxes.Length; i++)
        {
            if (Boxes[i] != null)
            {
                Boxes[i].Open(delay);

                delay += 2.5f;
            }

        }

        // Unlike the slide-in, this tween runs on scaled time.
        iTween.MoveTo(this.gameObject, iTween.Hash("x", 150, "time", 1, "islocal", true, "delay", delay));
    }

    void DoShowComplete()
    {
        Complete.renderer.enabled = true;
        Complete.DoAnim(0);
        // The mask flashes to full alpha at 0.5 s and fades back to 0 starting at 0.6 s.
        iTween.ColorTo(Mask, iTween.Hash("a", 1f, "time", 0.1f, "delay", 0.5f));
        iTween.ColorTo(Mask, iTween.Hash("a", 0f, "time", 0.3f, "delay", 0.6f));
        AudioManager.Instance.PlaySound("MissionComplete");
    }

    public void ShowComplete()
    {
        Complete.renderer.enabled = false;
        // Invoke looks the method up by its name string, so renaming DoShowComplete silently stops
        // this call.
        Invoke("DoShowComplete", 1);
    }

    public void SetComplete(bool isShow)
    {
        Complete.renderer.enabled = isShow;
    }

    public void UpdateTask(int index)
    {
        // Returns the row to the single-line layout and clears any progress text.
        DescSingle.Text = (string)AllTaskInfo.AllTasks[index, 2];
        DescTwo_1.Text = string.Empty;
        DescTwo_2.Text = string.Empty;
    }
}
