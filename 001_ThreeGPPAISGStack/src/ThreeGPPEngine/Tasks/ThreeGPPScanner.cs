namespace ThreeGPPEngine.Tasks
{
    public class ThreeGPPScanner : Task
    {
        public ThreeGPPScanner(int instance) : base(false)
        {
            this.instance = instance;
        }

        public override void Main()
        {
            while (TaskQPend(0).ID != TaskMessage.MESSAGE_ID.APP_EXIT) { }
        }
    }
}
