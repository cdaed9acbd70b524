/*
 * Puts a name label and a task-notice icon above an NPC and keeps track of which NPC was clicked.
 * Start creates both objects from prefabs under the NPC's parent and places them above the box
 * collider. The label text comes from the DBActor table, and the notice texture comes from the
 * status of the NPC's first task. CE_CLICKPLAYER is subscribed in Start and unsubscribed in
 * OnDestroy, which also destroys both spawned objects.
 */
using UnityEngine;
using ly;
using ly.ui;

public class Npc : MonoBehaviour
{
    /// <summary>
    /// Matched against clicked objects in OnClickPlayer and used to look up this NPC's tasks.
    /// </summary>
    public uint mObjId;                 //唯一id

    /// <summary>
    /// Row key used in the DBActor table for the label's client_name.
    /// </summary>
    public uint mTypeId;                //主角id

    public string mName;                //主角name

    public DBMap.NpcData mNpcData;      //Npc数据结构

    private GameObject mNameObject;     //附加显示的名字标签

    private Sprite3D NoticeSprite;
    private GameObject mNoticeObject;

    /// <summary>
    /// Moves the label and notice above the box again. For a box of height 2, the label sits at
    /// local y 2.4 and the notice at 3.2. The label scale here is 1.3, while Start uses 1.0.
    /// </summary>
    public void UpdateNamePosition()
    {
        if (mNameObject != null)
        {
            BoxCollider box = this.GetComponent<BoxCollider>();
            
            if (box != null )
            {
                float offset = box.size.y * 1.2f;
                mNameObject.transform.position = this.transform.TransformPoint(new Vector3(0, offset, 0));
                mNameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);

                offset = box.size.y * 1.2f + 0.8f;
                mNoticeObject.transform.position = this.transform.TransformPoint(new Vector3(0, offset, 0)); 
            }
        }
    }

    void Start()
    {
        // The object name becomes mName, so it is the name seen by code that looks objects up by
        // name.
        this.gameObject.name = mName;
        BoxCollider box = GetComponent<BoxCollider>();
        Transform t = transform;

        UnityEngine.Object res = Resources.Load("Core/Prefabs/Pre_Name");
        if (res != null)
        {
            GameObject nameobj = GameObject.Instantiate(res) as GameObject;
            if (nameobj != null)
            {
                mNameObject = nameobj;

                nameobj.transform.parent = t.parent;
                // Without a BoxCollider the label sits 2 units up. With one, it sits at 1.2 times
                // the box height.
                float offset = box != null  ? box.size.y * 1.2f : 2.0f ;
                nameobj.transform.position = t.TransformPoint(new Vector3(0, offset, 0));

                nameobj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                // Rotated 180 degrees around Y so the text faces the opposite way to an unrotated
                // object.
                nameobj.transform.rotation = Quaternion.Euler(0, 180, 0);


                TextMesh textmesh = nameobj.GetComponent<TextMesh>();
                if (textmesh != null)
                {
                    textmesh.characterSize = 0.1f;

                    DBActor actor = DBManager.GetInstance().GetDB<DBActor>();
                    string buff = actor.Table.Select(
                        mTypeId.ToString(), "client_name");
                    // Turns literal backslash-n sequences stored in the table into real line
                    // breaks.
                    textmesh.text = buff.Replace("\\n", "\n");
                }

            }
        }

        res = Resources.Load("UI/UITaskNotice");
        if (res != null)
        {
            GameObject notice = GameObject.Instantiate(res) as GameObject;
            mNoticeObject = notice;

            notice.transform.parent = t.parent;
            // The notice sits 0.8 above the label when a box exists. Without a box, both sit at
            // 2.0.
            float offset = box != null ? box.size.y * 1.2f + 0.8f : 2.0f;
            notice.transform.position = t.TransformPoint(new Vector3(0, offset, 0));

            notice.transform.rotation = Quaternion.Euler(0, 180, 0);
            NoticeSprite = notice.GetComponent<Sprite3D>();
            NoticeSprite.Scale = 1.2f;

            System.Collections.Generic.List<TaskInfo> tasklist = TaskManager.GetInstance().GetAllTasksFromNpc(this.mObjId);
            // Only the first task decides the icon. If there are no tasks, the notice is hidden
            // and its texture is cleared.
            if (tasklist.Count > 0)
            {
                TaskInfo task = tasklist[0];
                string texname = "";
                switch (task.status)
                {
                    case (byte)TaskInfo.TaskStatus.TASK_UNACCEPT:
                        texname = "TaskNoticeCanAccept";
                    break;
                    case (byte)TaskInfo.TaskStatus.TASK_COMPELETE:
                        texname = "TaskNocticeCanFinish";
                    break;
                    case (byte)TaskInfo.TaskStatus.TASK_ACCEPTED:
                        texname = "TaskNoticeActive";
                        break;
                }
                notice.SetActive(true);
                UnityEngine.Object tex2D = Resources.Load("UI/Textures/" + texname);
                NoticeSprite.MainTexture = tex2D as Texture;
            }
            else
            {
                NoticeSprite.MainTexture = null;
                notice.SetActive(false);
            }
        }

        ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CLICKPLAYER, OnClickPlayer);
    }
    void OnDestroy()
    {
        ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CLICKPLAYER, OnClickPlayer);

        Main.DestroyObjImmediate(mNameObject);
        Main.DestroyObjImmediate(mNoticeObject);
    }

    /// <summary>
    /// Every Npc receives each click event. Only the instance whose mObjId matches the clicked
    /// Npc's id records itself as the current NPC.
    /// </summary>
    void OnClickPlayer(CEventBaseArgs data)
    {
        GameObject target = (GameObject)data.arg;
        Npc script = target.GetComponent<Npc>();
        if (script == null)
        {
            return;
        }
        else
        {
            if (script.mObjId == this.mObjId)
            {
                NpcManager.GetInstance().CurNpcId = this.mObjId;
            }
        }

    }

    /// <summary>
    /// Lets other code change the icon after Start. A null texture hides the notice, and the call
    /// does nothing before Start has created NoticeSprite.
    /// </summary>
    public void SetNoticeTexture(Texture tex)
    {
        if (NoticeSprite == null) return ;
        if (tex == null)
        {
            NoticeSprite.MainTexture = null;
            NoticeSprite.gameObject.SetActive(false);
            return;
        }
        NoticeSprite.gameObject.SetActive(true);
        NoticeSprite.MainTexture = tex;
    }
}
