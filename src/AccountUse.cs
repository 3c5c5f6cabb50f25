/*
 * Shows a stored player's portrait, age, name and account, and forwards the change-account button
 * to a callback supplied by SetInfo.
 */
using LitJson;
using System;
using UnityEngine;

public class AccountUse : MonoBehaviour {

    public GameObject Player;
    public GameObject Age;
    public GameObject PlayerName;
    public GameObject Account;
    public GameObject ChangeAccountButton;

    private UnityEngine.Events.UnityAction OnChangeAccount;

    // Use this for initialization
    void Start () {
        // The listener is added once; later SetInfo calls only replace the callback it invokes.
        ChangeAccountButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(ClickChangeAccount);
    }

    public void SetInfo(int player,int age,string playerName,string account, UnityEngine.Events.UnityAction changeCall)
    {
        string palyerStr = "Account/role_03";
        // Player value 2, the female choice in GenderSelectUse, picks the second portrait; any
        // other value falls back to the first.
        if(player== 2)
        {
            palyerStr = "Account/role_04";
        }
        Player.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(palyerStr);
        // The current year is floored at 2019, so a device clock set earlier still uses 2019; with
        // a stored year of 1990 and a clock of 2024, the age shown is 34.
        int now = 2019;
        int year = System.DateTime.Now.Year;
        if(year> now)
        {
            now = year;
        }
        Age.GetComponent<UnityEngine.UI.Text>().text = (now- age).ToString();
        PlayerName.GetComponent<UnityEngine.UI.Text>().text = playerName;
        Account.GetComponent<UnityEngine.UI.Text>().text = account;

        OnChangeAccount = changeCall;
    }

    private void ClickChangeAccount()
    {
        // A click before any SetInfo call does nothing.
        if (OnChangeAccount != null)
        {
            OnChangeAccount();
        }
    }

    public void SetResult(int result)
    {

    }
}
