using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Aml.Editor.PlugInManager.Helper
{
    /// <summary>
    /// Tells bindings the state of a task: running, completed, and what it does.
    /// </summary>
    public class NotifyTaskCompletion<T> : INotifyPropertyChanged
    {
        public NotifyTaskCompletion(Task<T> task)
        {
            this.Task = task;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task<T> Task { get; }

        public string Info { get; set; }

        public bool IsCompleted => this.Task.IsCompleted;

        public bool IsNotCompleted => !this.Task.IsCompleted;

        public bool IsRunning => this.Task.Status == TaskStatus.Running;

        /// <summary>
        /// Tells the bindings that the state has changed.
        /// </summary>
        public void Refresh()
        {
            foreach (var name in new[] { nameof(this.IsRunning), nameof(this.IsNotCompleted), nameof(this.IsCompleted) })
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Refreshes the state once the task has ended, however it ended.
        /// </summary>
        public async void WatchTask()
        {
            try
            {
                await this.Task;
            }
            catch (Exception)
            {
                // the state tells that it ended
            }
            this.Refresh();
        }
    }
}
