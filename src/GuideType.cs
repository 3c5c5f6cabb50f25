/// <summary>
/// 引导类型（GuideUse.guide），对应各个引导子类
/// </summary>
public enum GuideType
{
    /// <summary>
    /// The members take the numbers 0 to 5 in this order, Move being 0, so reordering them changes
    /// any stored or compared value.
    /// </summary>
    Move,           //MoveGuideUse 移动点
    Drag,           //DragGuideUse 拖动面板
    Scale,          //ScaleGuideUse 缩放面板
    ClickEdge,      //ClickEdgeGuideUse 点击边
    ClickAngle,     //ClickAngleGuideUse 点击角
    ClickAngleEdge  //ClickAngleEdgeGuideUse 点击边和角
}

// MissionElementUse 的 using 引用了这个命名空间，但没有用到其中的内容
namespace UnityEngine.UI.Extensions { }
