/*
 * Contract for objects driven by an OnUpdate call that returns a bool.
 */
namespace ARunGame
{
    interface IUpdateAble
    {
        //返回true说明当前状态后续Update不再执行
        bool OnUpdate();   //引擎循环
    }
}
