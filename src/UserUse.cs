/*
 * Holds two UI panels, LoginUse and RegisterUse, that read input fields and hand the values to
 * callbacks set by SetCall. In both panels, Start attaches the button listeners. The callbacks are
 * invoked null-conditionally, so clicks made before SetCall has been called do nothing.
 * RegisterUse also checks its fields as the user types. It runs a 120-second resend cooldown as a
 * coroutine, and rebuilds that cooldown from sendTime when the panel is enabled again. While the
 * cooldown runs, it keeps the code supplied through ReceiveVerificationCode.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoginUse : MonoBehaviour
{   
    public InputField PhoneNumInput;
    public InputField PasswordInput;

    public GameObject LoginButton;
    public GameObject VisitorLoginButton;
    public GameObject RegisterButton;
    public GameObject ErroePhoneNumTip;

    UnityAction OnRegister;
    /// <summary>
    /// The int argument is the login mode: ClickLogin passes 0 and ClickVisitorLogin passes 1.
    /// </summary>
    UnityAction<string, string, int> OnLogin;

    void Start()
    {
        LoginButton.GetComponent<Button>().onClick.AddListener(ClickLogin);
        VisitorLoginButton.GetComponent<Button>().onClick.AddListener(ClickVisitorLogin);
        RegisterButton.GetComponent<Button>().onClick.AddListener(ClickRegisterAccount);
    }

    public void SetCall(UnityAction<string, string, int> Login, UnityAction register)
    {
        OnLogin = Login;
        OnRegister = register;
    }

    /// <summary>
    /// Accepts exactly 11 digits whose first two are 13 to 19. For example, "13812345678" passes,
    /// while "12812345678" or a 10-digit number fails.
    /// </summary>
    public static bool ValidateMobile(string mobile)
    {
        if (string.IsNullOrEmpty(mobile))
        {
            return false;
        }

        return Regex.IsMatch(mobile, @"^(13|14|15|16|18|19|17)\d{9}$");
    }

    private void ClickLogin()
    {
        // The text is trimmed both here and in the callback arguments, so leading or trailing
        // spaces do not cause a rejection.
        if (!ValidateMobile(PhoneNumInput.text.Trim()))
        {
            ErroePhoneNumTip.SetActive(true);
            return;
        }

        ErroePhoneNumTip.SetActive(false);

        OnLogin?.Invoke(PhoneNumInput.text.Trim(), PasswordInput.text.Trim(), 0);
    }

    private void ClickVisitorLogin()
    {
        // Visitor login skips phone validation and forwards whatever the fields contain.
        OnLogin?.Invoke(PhoneNumInput.text.Trim(), PasswordInput.text.Trim(), 1);
    }

    private void ClickRegisterAccount()
    {
        OnRegister?.Invoke();
    }

    public void SetResult(int result)
    {

    }
}

public class RegisterUse : MonoBehaviour
{
    public InputField PhoneNumInput;
    public InputField VerificationCodeInput;
    public InputField PasswordInput;
    public InputField ConfirmPasswordInput;

    public GameObject ErrorPhoneNumTip;
    public GameObject PasswordTip;
    public GameObject ConfirmPasswordTip;
    public GameObject VerificationCodeTip;

    public GameObject SendVerificationCodeButton;
    public GameObject RegisterButton;
    public GameObject BackButton;

    /// <summary>
    /// Set only when a send callback exists. OnEnable uses it to work out how much of the cooldown
    /// is left.
    /// </summary>
    private System.DateTime sendTime;
    /// <summary>
    /// Cleared when the cooldown ends, so a code received earlier stops matching in
    /// CheckVerificationCode.
    /// </summary>
    private string _verificationCode;
    UnityAction OnBack;
    UnityAction<string> OnSendVerification; 
    UnityAction<string, string, string> OnRegister; 
    void Start()
    {
        SendVerificationCodeButton.GetComponent<Button>().onClick.AddListener(ClickSendVerification);
        RegisterButton.GetComponent<Button>().onClick.AddListener(ClickRegister);
        BackButton.GetComponent<Button>().onClick.AddListener(ClickBack);

        PhoneNumInput.onValueChanged.AddListener(CheckPhoneNum);
        PasswordInput.onValueChanged.AddListener(CheckPassword);
        ConfirmPasswordInput.onValueChanged.AddListener(CheckConfirmPassword);
    }

    private void CheckPhoneNum(string phone)
    {
        if (ValidateMobile(phone))
        {
            ErrorPhoneNumTip.SetActive(false);
        }
        else
        {
            ErrorPhoneNumTip.SetActive(true);
        }
    }

    private void CheckVerificationCode(string code)
    {
        if (!string.IsNullOrEmpty(_verificationCode) && _verificationCode == code)
        {
            VerificationCodeTip.SetActive(false);
        }
        else
        {
            VerificationCodeTip.SetActive(true);
        }
    }

    private void CheckPassword(string password)
    {
        // Any password shorter than six characters shows the tip. For example, "abc12" shows it
        // and "abc123" hides it.
        if (string.IsNullOrEmpty(password) || password.Length < 6)
        {
            PasswordTip.SetActive(true);
        }
        else
        {
            PasswordTip.SetActive(false);
        }
    }

    private void CheckConfirmPassword(string confirmPassword)
    {
        // Compares against the current password text only when the confirm field changes. Editing
        // the password field afterwards does not re-run this check.
        if (!string.IsNullOrEmpty(confirmPassword) && confirmPassword == PasswordInput.text)
        {
            ConfirmPasswordTip.SetActive(false);
        }
        else
        {
            ConfirmPasswordTip.SetActive(true);
        }
    }

    void OnEnable()
    {
        // A non-interactable button means a cooldown was still running when OnDisable stopped the
        // coroutine.
        if (SendVerificationCodeButton.GetComponent<Button>().interactable==false)
        {
            //重新进入计算剩余时间
            int e = (int)(System.DateTime.Now - sendTime).TotalSeconds;
            // For example, if the code was sent 45 s ago, the countdown resumes at 75. A negative
            // elapsed time, from the clock moving backwards, re-enables the button at once.
            if (e >=120 || e < 0)
            {
                SendVerificationCodeButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                StartCoroutine(LimitTime(120-e));
            }
        }
    }

    void OnDisable()
    {
        // Stops the countdown, which leaves the button disabled until OnEnable restores it.
        StopAllCoroutines();
    }

    public void SetCall(UnityAction<string, string , string  > Register, UnityAction<string  > SendVerification, UnityAction Back )
    {      
        OnRegister=Register;
        OnSendVerification=SendVerification;
        OnBack=Back;
    }

    public static bool ValidateMobile(string mobile)
    {
        if (string.IsNullOrEmpty (mobile))
        {
            return false;
        }

        return Regex.IsMatch(mobile, @"^(13|14|15|16|18|19|17)\d{9}$");
    }

    private void ClickRegister()
    {
        string phoneNum = PhoneNumInput.text;
        string password = PasswordInput.text;
        string smsCode = VerificationCodeInput.text;

        // Only emptiness and the confirm match block registration here, in this order, and the
        // first failure returns. Phone format and password length are shown by the live checks but
        // are not enforced.
        if (string.IsNullOrEmpty(phoneNum))
        {
            ErrorPhoneNumTip.SetActive(true);
            return;
        }

        if (string.IsNullOrEmpty(smsCode))
        {
            VerificationCodeTip.SetActive(true);
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            PasswordTip.SetActive(true);
            return;
        }

        if (string.IsNullOrEmpty(ConfirmPasswordInput.text) || ConfirmPasswordInput.text != password)
        {
            ConfirmPasswordTip.SetActive(true);
            return;
        }

        OnRegister?.Invoke(phoneNum, password, smsCode);
    }

    private void ClickSendVerification()
    {
        string phoneNum = PhoneNumInput.text;
        if (!ValidateMobile(phoneNum))
        {

            ErrorPhoneNumTip.SetActive(true);
            return;
        }
        ErrorPhoneNumTip.SetActive(false);

        // The cooldown below starts even when no send callback is set.
        if (OnSendVerification!=null )
        {
            sendTime = System.DateTime.Now;
            OnSendVerification(phoneNum);
        }

        // Invalid numbers return earlier, so they never start the cooldown.
        StartCoroutine(LimitTime(120));
    }

    private void ClickBack()
    {
        OnBack?.Invoke();
    }

    IEnumerator LimitTime(int t)
    {
        // Disables the button for t seconds. After each second the label shows the remaining
        // count, so t=120 shows 119s down to 0s. The button label is then restored and the button
        // re-enabled.
        SendVerificationCodeButton.GetComponent<Button>().interactable = false;

        int time = t;
        while (time > 0)
        {
            yield return new WaitForSeconds(1f);
            time--;
            SendVerificationCodeButton.GetComponentInChildren<Text>().text = time + "s";
        };

        SendVerificationCodeButton.GetComponentInChildren<Text>().text = "发送验证码";

        SendVerificationCodeButton.GetComponent<Button>().interactable = true;

        _verificationCode = string.Empty;
    }

    public void ReceiveVerificationCode(string code)
    {
        // Stored only until the current cooldown finishes.
        _verificationCode = code;
    }

    public void SetResult(int result)
    {

    }
}
