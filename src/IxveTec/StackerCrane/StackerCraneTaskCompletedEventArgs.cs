/*
 * Event data that carries the task number of a completed stacker crane task.
 */
using System;

namespace IxveTec.StackerCrane
{
    public class StackerCraneTaskCompletedEventArgs : EventArgs
    {
        private int _taskNum;
        public int TaskNum=> _taskNum;

        public StackerCraneTaskCompletedEventArgs(int taskNum)
        {
            _taskNum = taskNum;
        }
    }
}
