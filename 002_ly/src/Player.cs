/*
 * Player adds a RandomWaitAnimation component once its resources load. Its Kill fires a
 * CE_PLAYERDEAD client event carrying the UID and returns the base result unchanged.
 */
using UnityEngine;

public class Player : Actor
{

	public Player()
	{
		
	}
    
    public override void OnResLoaded()
    {
        base.OnResLoaded(); 
        gameObject.AddComponent<ly.RandomWaitAnimation>();            
    }    

	// Update is called once per frame
	public  void Update () 
	{
		base.Update();		
	}
    public override bool Kill()
    {
        bool bok = base.Kill();
        ly.ClientEventMgr.GetInstance().FireEvent(ly.ClientEvent.CE_PLAYERDEAD, new ly.CEventObjectArgs(UID));
        return bok;
    }
}
