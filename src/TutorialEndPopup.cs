/*
 * Shows a tutorial-completion popup and switches the game's current menu and layer while it is
 * open. ShowScreen records which layer to return to, then a coroutine disables input, prepares the
 * content hidden, scales it up from zero and claims the "TutorialEndPopup" layer. Start registers
 * for the "TutorialEndPopupClose" notification, and closing restores the saved menu, re-enables
 * input for the return layer and completes the tutorial.
 */
using UnityEngine;
using System.Collections;

public class TutorialEndPopup : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the instance that awoke most recently.
    /// </summary>
    public static TutorialEndPopup Me;
    public GarviZoTranslator.TextTranslator titleGT;
    public GarviZoTranslator.TextTranslator messageGT;
    public GameObject content;
    [HideInInspector]
    public bool isShowed = false;
    /// <summary>
    /// Saved when the popup opens and restored on hide; if hidden before the coroutine runs, the
    /// default value is restored.
    /// </summary>
    private Menus lastMenu;
    public string layerToExit = "MainMenu";

    private void Awake()
    {
        Me = this;
    }

    // Use this for initialization
    void Start()
    {
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "TutorialEndPopupClose");
    }

    void OnDestroy()
    {
        SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "TutorialEndPopupClose");
    }
     
    public void ShowTutorialEndPopup(ButtonEventArgs args)
    {
        ShowScreen();
    }

    /// <summary>
    /// A null or empty argument keeps the previous layerToExit, so the "MainMenu" default or the
    /// last value passed.
    /// </summary>
    public void ShowScreen(string layerToRet = "")
    {
        if (!string.IsNullOrEmpty(layerToRet))
        {
            layerToExit = layerToRet;
        }
        StartCoroutine("ShowScreenCoro");
    }

    IEnumerator ShowScreenCoro()
    {
        InputHandler.inputsEnabled = false;
        isShowed = true;
        lastMenu = Singleton<GUtility>.Me.CurMenu;
        Singleton<GUtility>.Me.CurMenu = Menus.TutorialEndPopup;

        // The content is set to full scale on the NoRender layer and its text refreshed, then
        // after two frames it is shrunk to zero and moved to UI to tween up over 0.2 seconds.
        BoardBehaviour.SetLayerOnAll(content, LayerMask.NameToLayer("NoRender"));
        Singleton<GUtility>.Me.ScaleObjTo_1_1_1_forLang(new System.Collections.Generic.List<GameObject>() { content });

        content.SetActive(true);
        titleGT.Refresh();
        messageGT.Refresh();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang(new System.Collections.Generic.List<GameObject>() { content });

        BoardBehaviour.SetLayerOnAll(content, LayerMask.NameToLayer("UI"));
        bTween.instance.ScaleTo(content.transform, new Vector3(1.0f, 1.0f, 1.0f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
        yield return StartCoroutine(IxlaVel.Gaming.Engine.GameEngine.Wait(.2f));


        Singleton<GUtility>.Me.LastLayer = IxlaVel.Gaming.Engine.GameEngine.CurrentLayer;
        IxlaVel.Gaming.Engine.GameEngine.CurrentLayer = "TutorialEndPopup";


        // Runs ten checks 0.1 s apart, about one second; any switch to "MainMenu" in that time is
        // reset to "TutorialEndPopup".
        int counter = 10;
        while (counter-- > 0)
        {
            yield return new WaitForSeconds(.1f);
            if (IxlaVel.Gaming.Engine.GameEngine.CurrentLayer.Equals("MainMenu"))
               IxlaVel.Gaming.Engine.GameEngine.CurrentLayer = "TutorialEndPopup";
        }
    }

    public void TutorialEndPopupClose(ButtonEventArgs args)
    {
        // Stopping the coroutine ends that loop, so it cannot reclaim the layer after closing.
        StopAllCoroutines();
        HideTutorialEndPopup();
    }

    public void HideTutorialEndPopup()
    {
        isShowed = false;
        ActivateInputs();

        Singleton<GUtility>.Me.CurMenu = lastMenu;
        Singleton<BoardBehaviour>.Me.CompleteTutorial(new ButtonEventArgs());
    }

    void ActivateInputs()
    {
        // Any layerToExit other than the three handled values leaves the layer unchanged but still
        // enables input.
        if (layerToExit.Equals("MainMenu") && !IxlaVel.Gaming.Engine.GameEngine.CurrentLayer.Equals("MainMenu"))
        {
            IxlaVel.Gaming.Engine.GameEngine.CurrentLayer = "MainMenu";
            if (MainMenu.ins != null && !MainMenu.ins.isShowed)
                SingletonAuto<NotificationCentre>.Me.PostNotification(this, "ShowMainMenu");
        }
        else if (layerToExit.Equals("Game Play"))
        {
            IxlaVel.Gaming.Engine.GameEngine.CurrentLayer = "Game Play";
        }
        else if (layerToExit.Equals("Game Over"))
        {
            IxlaVel.Gaming.Engine.GameEngine.CurrentLayer = "Game Over";
            SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "ShowGameOver", GameOverMenu.ins.lastData));
        }
        InputHandler.inputsEnabled = true;
    }
}
