/*
 * Loading screen: three seconds after Init it plays the loading text's out animation and the
 * Continue button's scale-in, and pressing Continue loads the LevelSelect scene. Input comes from
 * the base touch and mouse polling, which Update runs each frame.
 */
using System.Collections;
using UnityEngine;

public class InGameLoaderScreen : BaseScene
{
    private Button buttonContinue;
    private Transform loadingText;

    private void Start()
    {
        buttonContinue = transform.FindChild("ButtonContinue").GetComponent< Button >();
        loadingText = transform.FindChild( "LoadingText" );
            
    }

    private void Update()
    {
        if (ProcessInput())
        {
        }
    }

    public override void Init()
    {
        StartCoroutine( loadingDelay() );
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        Ray ray = GetRay( inputPosition );

        if( buttonContinue.ProcessInput( pressed, hold, released, ray ) )
        {
            SceneManager.inst.LoadScene( "LevelSelect", false );
        }

        // Always false, so the base loop passes every touch of the frame through here.
        return false;
    }

    private IEnumerator loadingDelay()
    {
        yield return new WaitForSeconds( 3.0f );

        loadingText.FindChild( "Anim" ).animation.Play( "BARbottom-Out" );
        buttonContinue.transform.FindChild( "Anim" ).animation.Play( "ScaleIN" );
    }
}
