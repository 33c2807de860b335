/*
 * Creates manager tasks by TASK_ID and instance number, keeps them in one list per TASK_ID, and
 * starts each one. It later finds them again or disposes them. CreateTask has to run before
 * GetTaskObj can find a task. DisposeTask disposes every registered task, which waits for each
 * worker thread to finish.
 */
using System.Collections.Generic;
    
/*
 *  THIS IS A SINGLETON CLASS 
 *  
 *  Provides function to generically instantiate any Task class object.
 *  Purpose is for easy management of any instantiated Task object.
 *  This is a Factory design.
 * 
 * 
 */
namespace ThreeGPPEngine.Tasks
{
    public static class TaskFactory
    {
        public enum TASK_ID
        {
            THREEGPP_BUS_MANAGER,
            THREEGPP_SCANNER,
            THREEGPP_DEVICE_MANAGER,
            LOGGER
        };

        /// <summary>
        /// A key appears the first time its kind is created and stays after DisposeTask, which only
        /// empties the lists.
        /// </summary>
        static private Dictionary<TASK_ID, List<Task>> _3gppManagers = new Dictionary<TASK_ID, List<Task>>();
        
        static public Task CreateTask(TaskFactory.TASK_ID taskID, int instance)
        {
            Task task = null;

            // LOGGER has no case, so it yields null and nothing is registered or started.
            switch (taskID)
            {
                case TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER:
                    task = new ThreeGPPEngine.Managers.ThreeGPPBusManager(instance);
                    (task as ThreeGPPEngine.Managers.ThreeGPPBusManager).CommPortName = ThreeGPP_AISGStack.Config.COM_PORT[instance];
                    break;
                case TaskFactory.TASK_ID.THREEGPP_SCANNER:
                    task = new ThreeGPPScanner(instance);
                    break;

                case TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER:
                    task = new ThreeGPPDeviceManager(instance);
                    break;
    
            }

            if (null != task)
            {
                List<Task> taskList = new List<Task>();
                // The list made just above is used only when this kind has no entry yet; otherwise
                // the new task is appended to the existing list.
                if (_3gppManagers.ContainsKey(taskID))
                {
                    taskList = _3gppManagers[taskID];
                }
                else
                    _3gppManagers.Add(taskID, taskList);
                // Duplicate instance numbers are not rejected, so both tasks are kept and
                // GetTaskObj returns the earlier one.
                taskList.Add(task);
                task.Start();
                return task;
            }
            return null;
        }

        /// <summary>
        /// Compares against each task's instance property; returns null when the kind was never
        /// created or no instance matches.
        /// </summary>
        static public Task GetTaskObj(TaskFactory.TASK_ID taskID, int instance)
        {
            if (_3gppManagers.ContainsKey(taskID))
            {
                foreach (Task task in _3gppManagers[taskID])
                {
                    if (task.instance == instance)
                        return task;
                }
            }
            return null;
        }

        static public void DisposeTask()
        {
            foreach (TASK_ID managerType in _3gppManagers.Keys)
            {
                foreach (Task manager in _3gppManagers[managerType])
                {
                    manager.Dispose();
                }
                _3gppManagers[managerType].Clear();
            }
        }
    }
}
