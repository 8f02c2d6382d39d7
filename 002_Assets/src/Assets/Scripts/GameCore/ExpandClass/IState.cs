namespace ARunGame
{
    /// <summary>
    /// A state's lifecycle is enter, repeated update and exit, with guards for entering and
    /// leaving.
    /// </summary>
    interface IState
    {
        void OnStateEnter();    //状态进入
        //返回true说明当前状态后续Update不再执行
        bool OnStateUpdate();   //引擎循环
        void OnStateExit();     //状态退出
        bool CanStateEnter();   //能否进入状态
        bool CanStateExit();    //能否退出状态
    }
}
