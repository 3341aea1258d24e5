/*
 * Timing statistics for repeated intervals measured from StartTime. Each End or Check records the
 * latest interval and keeps the peak and minimum. Every UpdateFreq units of time it recomputes
 * Avg. End clears the running total after recomputing, giving a per-period average, while Check
 * keeps accumulating. GetSectionString tracks its own split time, apart from StartTime.
 */
namespace AlsaVik
{
    public class xStopWatch
    {
        public double UpdateFreq { get; set; }  //갱신빈도
        public double StartTime { get; private set; }       //시작시간
        public double EndTime { get; private set; }         //종료(업데이트)시간
        public double SectionTime { get; private set; }     //구간시간

        protected double LastUpdateTime;  // 마지막 업데이트한 시간
        protected double ElapsedTime;     // 경과시간
        public int CheckCount = 0;        // 체크 횟수

        public double Last { get; private set; }            // 마지막 체크 시간
        public double Peak { get; private set; }            // 피크 체크 시간
        public double Min { get; private set; }             // 최소 체크 시간
        public double Avg { get; private set; }             // 평균 체크 시간

        /// <summary>
        /// Min starts at the largest double, so the first check sets it.
        /// </summary>
        public xStopWatch(double UpdateFreq)
        {
            this.UpdateFreq = UpdateFreq;

            ElapsedTime = 0;
            Last = 0;
            Peak = 0;
            Min = double.MaxValue;
            Avg = 0;

            StartTime = EndTime = SectionTime = LastUpdateTime = xTime.Now();
        }

        // 시작시간을 갱신
        public void Start()
        {
            StartTime = xTime.Now();
        }

        public void Start(double StartTime)
        {
            this.StartTime = StartTime;
        }

        public bool End(double EndTime)
        {
            // StartTime is not moved here, so call Start before each interval; Peak and Min are
            // never reset.
            Last = (EndTime - StartTime);
            ElapsedTime += Last;
            CheckCount++;

            if (Last > Peak)
                Peak = Last;

            if (Last < Min)
                Min = Last;

            // Example with UpdateFreq 1: intervals 0.2, 0.3 and 0.4, the last ending 1.1 after
            // LastUpdateTime, give Avg 0.9 / 3 = 0.3 and return true.
            if ((EndTime - LastUpdateTime) >= UpdateFreq)
            {
                Avg = ElapsedTime / CheckCount;
                LastUpdateTime = EndTime;
                ElapsedTime = 0;
                CheckCount = 0;
                return true;
            }

            return false;
        }

        public bool Check(double CheckTime)
        {
            Last = (CheckTime - StartTime);
            ElapsedTime += Last;
            CheckCount++;


            if (Last > Peak)
                Peak = Last;

            if (Last < Min)
                Min = Last;

            // Unlike End, the total and count are kept, so Avg here covers every Check since the
            // last reset by End or since construction.
            if ((CheckTime - LastUpdateTime) >= UpdateFreq)
            {
                Avg = ElapsedTime / CheckCount;
                LastUpdateTime = CheckTime;
                return true;
            }

            return false;
        }

        public string GetSectionString(string Title)
        {
            double CurrentTime = xTime.Now();
            // Time since the previous GetSectionString call, or since construction for the first
            // call.
            double Arrival = CurrentTime - SectionTime;
            SectionTime = CurrentTime;

            return string.Format("StopWatch : {0} = {1:f5}sec", Title, Arrival);
        }
    }
}
