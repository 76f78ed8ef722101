/*
 * Base user control for one monitor item that fetches the item's data off the UI thread and hands
 * the table or the failure back on the UI thread. Init stores the provider and item and copies the
 * item's interval onto the timer, so it has to run before Start. Start connects the item when
 * needed and calls the tick handler once directly. Stop sets the stopped flag and, for live items,
 * stops the timer. GetData runs DoWork on a task and passes the outcome to one of the two
 * DoWorkCompleted overloads, which subclasses override along with the tick handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cymevio.Database.Provider;
using Cymevio.Database.Monitor;
using System.Threading.Tasks;
using System.Data;

namespace Cymevio.Database.Monitoring
{
    public class BaseVisualizer : UserControl
    {
        #region local fields
        public DatabaseProvider provider;
        public DbTableView TableView;
        public MonitorItem monItem;
        #endregion

        #region designcode
        private System.ComponentModel.IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion

        public Timer timerRealTimeData = new Timer();
        public BaseVisualizer()
        {
            InitializeComponent();

            // The timer begins disabled, and nothing in this class enables it; Start only turns it
            // off for live items. The tick is wired once here and removed in DisposeControl.
            timerRealTimeData.Enabled = false;
            timerRealTimeData.Tick += new EventHandler(timerRealTimeData_Tick);
        }

        public virtual void DisposeControl()
        {
            this.Stop();
            timerRealTimeData.Tick -= timerRealTimeData_Tick;

            // Disposes the item's own Provider, not the provider field given to Init.
            if (monItem.Provider != null)
            {
                monItem.Provider.Dispose();
            }
        }
        
        public virtual void timerRealTimeData_Tick(object sender, EventArgs e)
        {
             
        }


        public MonitorItemControl ParentControl;

        internal bool onError;

        internal bool isStoped;
        public virtual void Start()
        {
            isStoped = false;
            if (!monItem.Connected)
            {
                monItem.Connect();
            }
            if (monItem.Live)
            {
                if (timerRealTimeData.Enabled == true)
                {
                    timerRealTimeData.Enabled = false;
                }
            }

            // The direct call makes the first fetch happen at once. The base tick handler is
            // empty, so a subclass decides what a tick does.
            timerRealTimeData_Tick(this, new EventArgs());
        }


        public virtual void Stop()
        {
            isStoped = true;
            if (monItem.Live)
            {
                timerRealTimeData.Stop();
                timerRealTimeData.Enabled = false;
            }

        }

        public virtual void Init(DatabaseProvider provider, MonitorItem monItem)
        {
            this.provider = provider;
            this.monItem = monItem;
            timerRealTimeData.Interval = monItem.TimeInterval;
        }
        protected bool IsBusy;

        public void GetData(DatabaseProvider provider, MonitorItem item)
        {
            // Calls that arrive while stopped, or while a fetch is still in flight, are dropped
            // rather than queued.
            if (isStoped)
            {
                return;
            }

            if (IsBusy)
            {
                return;
            }

            this.IsBusy = true;

            // FromCurrentSynchronizationContext below throws when the calling thread has no
            // synchronization context, so GetData has to be called from the UI thread. Exactly one
            // of the two continuations runs, and each clears IsBusy.
            Task<DataTable> task = Task.Factory.StartNew<DataTable>(() => this.DoWork(item));

            // Task completed successfully
            task.ContinueWith(t =>
            {
                DoWorkCompleted(t.Result);
                this.IsBusy = false;
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

            // Task failed
            task.ContinueWith(t =>
            {
                // Unwraps the AggregateException to its first inner exception when there is one.
                System.Exception e = t.Exception.InnerException != null ? t.Exception.InnerException : t.Exception;
                DoWorkCompleted(e);
                this.IsBusy = false;
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public virtual System.Data.DataTable DoWork(MonitorItem item)
        {
            try
            {

                // Reads from the monItem field, so the item argument has no effect here. The bare
                // rethrow keeps the stack trace and makes the task fault.
                return monItem.DataManager.GetData(monItem.Provider, monItem);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public virtual void DoWorkCompleted(System.Data.DataTable result)
        {
        }

        public virtual void DoWorkCompleted(System.Exception exp)
        {
            MessageBox.Show(exp.ToString());
        }
    }
}
