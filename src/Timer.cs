/*
 * Runs a job repeatedly on a System.Timers.Timer. The constructors read StartTime, EndTime and
 * ScanTime from appSettings, and StartTimer attaches the elapsed handler and starts ticking. On
 * each tick RunProcess calls the overridable ProcessData, but only when the current clock time
 * falls inside the configured HHmm window. It also skips the tick when an earlier ProcessData call
 * is still running, which the IsRun flag tracks across thread-pool threads.
 */
using System;
using System.Timers;
using log4net;
using System.Configuration;

namespace PELDERIX.POST.Utility
{
    public class Timer
    {
        #region Private Variable
        /// <summary>
        /// 下次執行時間
        /// </summary>
        private DateTime NextTime;
        /// <summary>
        /// 記錄檔案學程
        /// </summary>
        private Logger Log;
        /// <summary>
        /// 是否持續執行
        /// </summary>
        private Boolean IsRepeat = false;

        /// <summary>
        /// 執行間隔時間
        /// </summary>
        private int RepeatTime = 0;
        /// <summary>
        /// Timer 檢查時間
        /// </summary>
        private int ScanTime = 0;
        /// <summary>
        /// 起始檢查時間
        /// </summary>
        private int StartTime = 0;
        /// <summary>
        /// 結束檢查時間
        /// </summary>
        private int EndTime = 0;
        /// <summary>
        /// 是否有檢查時間
        /// </summary>
        private Boolean IsLimit = false;
        /// <summary>
        /// 是否跨天
        /// </summary>
        private Boolean IsCrossDay = false;

        /// <summary>
        /// 工作計時器
        /// </summary>
        private System.Timers.Timer TimerPro = new System.Timers.Timer();

        /// <summary>
        /// 是否有工作執行中
        /// </summary>
        private int IsRun = 0;
        #endregion

        #region Public Constructor
        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="LogName">記錄實作</param>
        /// <remarks>建構式</remarks>
        public Timer(string LogName)
        {
            // Init must run before Interval is set because it fills ScanTime, which Interval takes
            // as milliseconds; a ScanTime of 0 is rejected by Interval with an ArgumentException.
            Log = Logs.getLogs(LogName);
            Init();
            TimerPro.Interval = ScanTime;

        }
        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="Log">記錄檔實作</param>
        public Timer(Logger Log)
        {
            this.Log = Log;
            Init();
            TimerPro.Interval = ScanTime;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 啟動計時器
        /// </summary>
        /// <remarks>啟動Process Time Timer</remarks>
        public void StartTimer()
        {
            // Each call attaches the handler again, so calling StartTimer twice makes every tick
            // invoke RunProcess twice.
            TimerPro.Elapsed += new ElapsedEventHandler(TimerPro_Elapsed);
            TimerPro.Enabled = true;
            TimerPro.Start();
        }
        /// <summary>
        /// 實作工作內容
        /// </summary>
        /// <remarks>子實作</remarks>
        protected virtual void ProcessData()
        {

        }
        #endregion

        #region Private Method

        private void RunProcess()
        {
            if (ChKRun())
            {
                // Atomically switches IsRun from 0 to 1; Elapsed is raised on thread-pool threads,
                // so a tick arriving while ProcessData is still busy sees 1 and is dropped instead
                // of overlapping.
                if (System.Threading.Interlocked.CompareExchange(ref IsRun, 1, 0) == 0)
                {
                    try
                    {
                        this.ProcessData();
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed so the flag below is still reset
                        // and later ticks keep running.
                        Log.Error("處理資料發生錯誤", e);
                    }
                    IsRun = 0;
                }
            }
        }

        private void TimerPro_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunProcess();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Values are HHmm integers, for example 0830 parses to 830; a non-numeric value leaves
            // 0, while a missing key fails on ToString.
            int.TryParse(ConfigurationManager.AppSettings["StartTime"].ToString(), out StartTime);
            int.TryParse(ConfigurationManager.AppSettings["EndTime"].ToString(), out EndTime);
            int.TryParse(ConfigurationManager.AppSettings["ScanTime"].ToString(), out ScanTime);

            // Start and end both 0 means there is no time window, so every tick may run.
            this.IsLimit = (StartTime + EndTime == 0) ? false : true;

            // An end of 2400 or more marks a window past midnight: StartTime 2200 with EndTime
            // 2630 becomes EndTime 230, covering 22:00 to 02:30.
            if (EndTime >= 2400)
            {
                this.IsCrossDay = true;
                EndTime = EndTime - 2400;
            }
        }
        /// <summary>
        /// 檢查處理時間
        /// </summary>
        /// <returns>是否可執行</returns>
        private bool ChKRun()
        {
            bool Flag = true;
            if (this.IsLimit)
            {
                // Current time as an HHmm integer, for example 14:05 gives 1405.
                int t = int.Parse(DateTime.Now.ToString("HHmm"));
                // Across midnight only the gap between end and start is blocked: with 2200 and
                // 230, t 1405 is below 2200 and above 230 so it is refused, while t 100 is
                // allowed; same-day windows block anything outside start to end inclusive.
                if (this.IsCrossDay)
                    Flag = (t < this.StartTime && t > this.EndTime) ? false : true;
                else
                    Flag = (t < this.StartTime || t > this.EndTime) ? false : true;

            }
            return Flag;
        }
        #endregion
    }
}
