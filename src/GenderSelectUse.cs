/*
 * Character creation form. The player types a name, picks a gender with two buttons and picks an
 * age from a scroll list; the Play button then passes all three to the callback set by SetCall,
 * and Back calls the other callback. Name input is limited by a weighted byte count rather than by
 * plain characters.
 */
using FScrollPage;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GenderSelectUse : MonoBehaviour {
    public GameObject MaleButton;
    public GameObject FemaleButton;
    public GameObject PlayGameButton;
    public GameObject BackButton;
    public InputField NameInput;
    public GameObject NameTip;

    private UnityAction<string,int,int> OnPlayGame;
    private UnityAction OnBack;

    /// <summary>
    /// 1 for male, 2 for female; SetCall resets it to 1.
    /// </summary>
    private int gender;

	// Use this for initialization
	void Start () {
        MaleButton.GetComponent<Button>().onClick.AddListener(ClickMale);
        FemaleButton.GetComponent<Button>().onClick.AddListener(ClickFemale);
        PlayGameButton.GetComponent<Button>().onClick.AddListener(ClickPlayGame);
        BackButton.GetComponent<Button>().onClick.AddListener(ClickBack);
        NameInput.onValueChanged.AddListener(CheckNameInput);
        // onValidateInput runs for each typed character, and returning '\0' drops that character.
        NameInput.onValidateInput = ValidateInput;
    }

    /// <summary>
    /// 用于新增字符判断，当名字输入的字符，不到上限时，字符才会新增上去
    /// </summary>
    private char ValidateInput(string text, int charIndex, char addedChar)
    {
        string addStr = text + addedChar;
        // The check appends the new character at the end regardless of charIndex; the weighted
        // length is the same wherever it is inserted.
        int lenght = StringToByteLenght(addStr);

        if (lenght > NameInput.characterLimit)
            return '\0';
        return addedChar;
    }

    private void CheckNameInput(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            NameTip.SetActive(true);
        }else
        {
            NameTip.SetActive(false);
        }
    }

    private int StringToByteLenght(string str)
    {
        int ByteLength = 0;
        char[] ch = str.ToCharArray();
        for (int i = 0, length = ch.Length; i < length; i++)
        {
            // Each char counts its UTF-8 byte length clamped to 1..2, so ASCII counts 1 and a
            // three-byte CJK character counts 2; "ab中" weighs 4, so with a characterLimit of 4 any
            // further character is refused.
            int byteCount = Encoding.UTF8.GetBytes(ch[i].ToString()).Length;
            ByteLength += Mathf.Clamp(byteCount, 1, 2);
        }
        return ByteLength;
    }

    /// <summary>
    /// 赋值回调
    /// </summary>
    public void SetCall(UnityAction<string, int,int> PlayGame, UnityAction Back)
    {
        OnPlayGame = PlayGame;
        OnBack = Back;
        // Every time the window opens, male starts out selected.
        ClickMale();
    }

    private void ClickMale()
    {
        gender = 1;
        SetGender(MaleButton, true);
        SetGender(FemaleButton, false);
    }

    private void ClickFemale()
    {
        gender = 2;
        SetGender(MaleButton, false);
        SetGender(FemaleButton, true);
    }

    private void SetGender(GameObject button,bool selected)
    {
        Vector3 scale= Vector3.one;
        if (!selected)
        {
            scale = Vector3.zero;
        }

        // Selection is shown by scaling the button's first child to one or to zero.
        button.transform.GetChild(0).localScale = scale;

    }

    private void ClickPlayGame()
    {
        string nameStr = NameInput.text;

        if (string.IsNullOrEmpty(nameStr))
        {
            // An empty name does nothing, and neither callback is called.
            return;
        }

        // Age comes from the currently selected item of the FScrollPage on the child named
        // FScroll; AccountInfoUse sends it as the year field.
        int age = transform.Find("FScroll").GetComponent<FScrollPage.FScrollPage>().CurSelectObject().age;

        if (OnPlayGame != null)
        {
            OnPlayGame(nameStr,gender,age);
        }
    }
    /// <summary>
    /// 返回注册
    /// </summary>
    private void ClickBack()
    {
        if (OnBack != null)
        {
            OnBack();
        }
    }
    public void SetResult(int result)
    {

    }
}
