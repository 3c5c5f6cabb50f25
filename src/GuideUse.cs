using UnityEngine;

/// <summary>
/// 引导基类
/// </summary>
public class GuideUse : MonoBehaviour
{
    /// <summary>
    /// 引导所在关卡
    /// </summary>
    public string GuideStage;

    /// <summary>
    /// 引导类型
    /// </summary>
    public GuideType guide;

    /// <summary>
    /// 引导内容
    /// </summary>
    public string GuideContent;

    /// <summary>
    /// 触发mission
    /// </summary>
    public bool TriggerMission;

    /// <summary>
    /// 这个操作涉及的图
    /// </summary>
    public GameObject Graph;

    // Start is called before the first frame update
    void Start()
    {

    }
    /// <summary>
    /// 开始引导，包含自动操作可以传入回调让系统知道他完事
    /// </summary>
    public virtual void Guide(UnityEngine.Events.UnityAction call)
    {

    }
    /// <summary>
    /// 引导结束
    /// </summary>
    public virtual void GuideEnd()
    {

    }
    /// <summary>
    /// 跳过引导(跳过当前步，操作相当于删除)
    /// </summary>
    public virtual void StopGuide()
    {

    }
}
