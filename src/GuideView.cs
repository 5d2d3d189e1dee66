/*
 * Runs the tutorial as a numbered sequence of step panels, where the panel for GuideIndex k is
 * child k + 1 and child 0 is a dimming mask. Each panel's button calls GuideNextStep, which hides
 * the current panel, notifies other views or opens a view for that step, saves the incremented
 * GuideIndex and shows the next panel. Step 2 has no button and is finished by
 * OnGuideNotifycation. The panels for steps 4 and 18 appear only after OnGuideNotifycation's
 * delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuideView : BaseView
{
    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(GuideViewAction));
    }

    /// <summary>
    /// Slot i - 1 holds child i's button, and slot 2 stays empty because child 3 (step 2) has none.
    /// </summary>
    private Button[] guidebtn = new Button[24];
    private GameObject guidemask;
    private GameObject guide21par;
    private void Awake()
    {
        guidemask = transform.GetChild(0).gameObject;
        for (int i = 1; i < 25; i++)
        {
            if (i != 3)
            {
                guidebtn[i - 1] = transform.GetChild(i).Find("btn").GetComponent<Button>();
                guidebtn[i - 1].onClick.AddListener(() => { GuideNextStep(); });
            }
        }
        // Child 21 is step 20's panel, and its "par" object is toggled by ShowView and HideView.
        guide21par = transform.GetChild(21).Find("par").gameObject;
    }

    protected override void OnInit()
    {
        SingletonMonoBehaviour<GameManager>.Get().IsGuiding = true;
        // Resumes at the saved step, and step 20 starts without the mask.
        transform.GetChild(Singleton<DataManager>.Get().GuideIndex + 1).gameObject.SetActive(true);
        guidemask.SetActive(Singleton<DataManager>.Get().GuideIndex != 20);
    }

    public override void ShowView()
    {
        base.ShowView();
        guide21par.SetActive(true);
    }

    public override void HideView()
    {
        base.HideView();
        guide21par.SetActive(false);
    }

    public override void CloseView()
    {
        base.CloseView();
        SingletonMonoBehaviour<GameManager>.Get().IsGuiding = false;
    }

    private void GuideNextStep()
    {
        transform.GetChild(Singleton<DataManager>.Get().GuideIndex + 1).gameObject.SetActive(false);
        switch (Singleton<DataManager>.Get().GuideIndex)
        {
            // These steps only notify other views, and the next panel is then shown below.
            case 0:
            case 1:
            case 3:
            case 4:
            case 5:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 15:
            case 16:
            case 18:
            case 21:
            case 22:
                {
                    Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideNotifycation);
                }
                break;
            // Steps 6 and 14 open the card inventory and the map view.
            case 6:
                {
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_CardInventory);
                }
                break;
            case 14:
                {
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Map);
                }
                break;
            // Steps 17 and 19 drop the mask before notifying, and step 20 restores it and opens
            // the battle view.
            case 17:
            case 19:
                {
                    guidemask.SetActive(false);
                    Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideNotifycation);
                }
                break;
            case 20:
                {
                    guidemask.SetActive(true);
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Battle);
                }
                break;
            // The last step notifies and destroys this view, and the index still advances to 24
            // and is saved.
            case 23:
                {
                    Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideNotifycation);
                    Destroy(false);
                }
                break;
        }
        Singleton<DataManager>.Get().GuideIndex++;
        ES3.Save("GuideIndex", Singleton<DataManager>.Get().GuideIndex);
        // The panels for 4 and 18 are shown later by OnGuideNotifycationDelay, and index 24 has no
        // panel.
        if (Singleton<DataManager>.Get().GuideIndex != 4 && Singleton<DataManager>.Get().GuideIndex != 18 && Singleton<DataManager>.Get().GuideIndex != 24)
            transform.GetChild(Singleton<DataManager>.Get().GuideIndex + 1).gameObject.SetActive(true);
    }

    public void OnGuideNotifycation()
    {
        // At step 2 this hides its own panel, and after 2.5 s it shows step 3 and advances the
        // index itself. At steps 4 and 18 only the panel appears after the delay, and step 18
        // raises the mask first.
        switch (Singleton<DataManager>.Get().GuideIndex)
        {
            case 2:
                transform.GetChild(3).gameObject.SetActive(false);
                StartCoroutine(OnGuideNotifycationDelay(2.5f));
                break;
            case 4:
                StartCoroutine(OnGuideNotifycationDelay(0.5f));
                break;
            case 18:
                guidemask.SetActive(true);
                StartCoroutine(OnGuideNotifycationDelay(1.767f));
                break;
        }
    }

    private IEnumerator OnGuideNotifycationDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // GuideIndex is read again after the wait, so this acts on whatever step is current when
        // the delay ends.
        switch (Singleton<DataManager>.Get().GuideIndex)
        {
            case 2:
                transform.GetChild(4).gameObject.SetActive(true);
                Singleton<DataManager>.Get().GuideIndex++;
                ES3.Save("GuideIndex", Singleton<DataManager>.Get().GuideIndex);
                break;
            case 4:
                transform.GetChild(5).gameObject.SetActive(true);
                break;
            case 18:
                transform.GetChild(19).gameObject.SetActive(true);
                break;
        }
    }
}
