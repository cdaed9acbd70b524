using UnityEngine;

namespace ly
{
    /// <summary>
    /// Drives the game loop from Unity's frame callbacks.
    /// </summary>
    public class Heart : MonoBehaviour {
        Game mGame;
	    // Use this for initialization
	    void Awake () {
            mGame = Game.GetInstance();
	    }
	
	    // Update is called once per frame
	    void Update () {
            mGame.Update();
        }

        /// <summary>
        /// Input is read in LateUpdate, so it runs after every Update of this frame, the game's
        /// included.
        /// </summary>
        void LateUpdate()
        {
            GameInput.GetInstance().Update();
        }
    }
}
