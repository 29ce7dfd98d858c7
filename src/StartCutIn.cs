/*
 * Plays a start-of-game cut-in as a state machine. Awake picks a BGM track and its bpm. Each
 * Update runs the current state's entry action once, guarded by the init flag. Init advances to
 * Wait by itself, and every later step waits for an outside NextMode call. The later states fade
 * the BGM, fade or destroy the erase objects, and play voice cues. End then reports to
 * PositionManager, starts the clock and destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartCutIn : MonoBehaviour
{
    [SerializeField]
    private List<CutInManager> manager;
    [SerializeField]
    private GameObject black;
    [SerializeField]
    private List<GameObject> waitObject;
    [SerializeField]
    private ChessClock clock;

    /// <summary>
    /// Order matters: NextMode increments the value, so the states run in declaration order.
    /// </summary>
    private enum State
    {
        Init,
        Wait,
        Appear,
        Display,
        Vanish,
        End,
        Max,
    }

    private State state = State.Init;
    /// <summary>
    /// True while the current state's entry action has not yet run; Update clears it and NextMode
    /// sets it again.
    /// </summary>
    private bool init = true;

    public float bpm
    {
        get;
        private set;
    }
    private int bgmNo;

    [SerializeField]
    private List<GameObject> eraseObject;

    /// <summary>
    /// Friend mode always uses track 5 at 120 bpm. Otherwise Random.Range with int bounds yields 0
    /// to 4: tracks 0–2 get 120 bpm and tracks 3–4 get 134.
    /// </summary>
    void Awake()
    {
        if( Setting.friendMode )
        {
            bgmNo = 5;  // アップテンポ(120)
            bpm = 120;
        }
        else
        {
            bgmNo = Random.Range( 0, 5 );
            if( bgmNo <= 2 )
            {
                bpm = 120;
            }
            else
            {
                bpm = 134;
            }
        }
    }

    void Update()
    {
        if( init )
        {
            init = false;
            // Each case runs once, on the first Update after the state was entered.
            switch( state )
            {
            case State.Init:
                BGM.Play( (BGM.List)bgmNo );
                waitObject.ForEach(
                    (GameObject go)=>{ go.SetActiveRecursively( false ); }
                    );
                // init was already cleared above, so NextMode accepts this call and moves straight
                // to Wait.
                this.NextMode();
                break;

            case State.Wait:
                break;

            case State.Appear:
                BGM.FadeOut( 2.0f );
                if( eraseObject != null )
                {
                    eraseObject.ForEach(
                        (GameObject go)=>{
                            Transform[] all = go.GetComponentsInChildren<Transform>();
                            for( int i = 0; i < all.Length; i++ )
                            {
                                // GetComponentsInChildren also returns go itself. Parts without a
                                // MeshRenderer are destroyed after 1/8 s, and the rest get a
                                // FadeColor running from 1 to 0.
                                if( all[i].gameObject.GetComponent<MeshRenderer>() == null )
                                {
                                    GameObject.Destroy( all[i].gameObject, (1.0f/8.0f) );
                                    continue;
                                }
                                FadeColor fc = all[i].gameObject.AddComponent<FadeColor>();
                                fc.SetFade(
                                    1.0f,
                                    0.0f,
                                    FadeColor.Mode.Line,
                                    false,
                                    true
                                    );
                            }
                        } );
                }

                if( waitObject != null )
                {
                    waitObject.ForEach(
                        (GameObject go)=>{ go.SetActiveRecursively( true ); }
                        );
                }

                // With no colour returned, no start voice is played; 0 selects the sente voice and
                // any other value the gote voice.
                int? color = GlobalManager.GetColor();
                if( color != null )
                {
                    Voice.Play( color == 0 ? Voice.List.Start_sente : Voice.List.Start_gote );
                }
                break;

            case State.Display:
                SE.Play( SE.List.Shine );
                BGM.Play( BGM.List.GameStart );
                break;

            case State.Vanish:
                Voice.Play( Voice.List.ServerEnd );
                break;

            // Destroying this object ends the sequence, so later NextMode calls have nothing to
            // step.
            case State.End:
                {
                    GameObject.Find( "Position" ).GetComponent<PositionManager>().CutinFinish();
                    this.clock.StartClock();
                    GameObject.Destroy(this.gameObject);
                    Utility.ResourcesUnload();
                    break;
                }
            }
        }

        // Runs every frame after any entry action; only Wait has per-frame work.
        switch( state )
        {
        case State.Wait:
            if( !Input.GetMouseButtonDown( 0 ) )
            {
                break;
            }
            Vector3 pos;
            if( !Utility.GetGameViewInputPos( out pos ) )
            {
                break;
            }
            // Continues only when x < 0.25 and y > 0.83, so a click there toggles the BGM between
            // paused and playing.
            if( ( 0.25f <= pos.x ) || ( 0.83f >= pos.y ) )
            {
                break;
            }
            if( BGM.IsPlaying() )
            {
                BGM.Pause();
            }
            else
            {
                BGM.Play();
            }
            break;
        }
    }

    public void NextMode()
    {
        // Ignoring calls until Update has run the pending entry action keeps two calls in one
        // frame from skipping a state.
        if( init )
        {
            return;
        }
        this.state++;
        init = true;
    }
}
