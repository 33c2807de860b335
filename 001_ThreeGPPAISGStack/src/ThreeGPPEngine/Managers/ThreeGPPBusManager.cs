using ThreeGPPEngine.Tasks;

namespace ThreeGPPEngine.Managers
{
    public class ThreeGPPBusManager : Task
    {
        public string CommPortName { get; set; }
        public byte BusNr { get; private set; }

        public ThreeGPPBusManager(int instance) : base(false)
        {
            this.instance = instance;
        }

        public override void Main()
        {
            while (true)
            {
                TaskMessage.MessageBase msg = TaskQPend(0);
                if (msg.ID == TaskMessage.MESSAGE_ID.APP_EXIT)
                    return;
                if (msg.ID == TaskMessage.MESSAGE_ID.THREEGPP && msg.sender != null)
                    msg.sender.TaskQPost(new TaskMessage.MessageResponse(TaskMessage.RESPONSE_CODE.RCS_TimeOut, msg));
            }
        }
    }
}
