namespace EvlaRel
{
    /// <summary>
    /// One attached debugger board: its serial and where it stands in a task.
    /// </summary>
    public class CDevListItemData
    {
        public enum WORKER_STATE
        {
            WS_IDLE,
            WS_READY,
            WS_DOINGTASK,
            WS_ENDEDTASK,
        }

        public string m_strDevSN;
        public WORKER_STATE DevWorkState = WORKER_STATE.WS_IDLE;
    }
}
