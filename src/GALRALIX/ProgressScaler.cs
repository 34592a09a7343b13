/*
 * Maps a count of steps onto a sub-range of a progress bar and calls the handler only when the
 * scaled value changes; Initialize must be called before Increment.
 */
namespace GALRALIX
{
    public class ProgressScaler
    {
        private int count_;
        private int position_;
        private int progressBegin_;
        private int progressEnd_;
        private int progressCount_;
        private int progress_;

        public delegate void ProgressChangedEventHandler(int progress);
        private ProgressChangedEventHandler handler_;

        public void Initialize(int count, int progressBegin, int progressEnd, ProgressChangedEventHandler handler)
        {
            count_ = count;
            progressBegin_ = progressBegin;
            progressEnd_ = progressEnd;
            progressCount_ = progressEnd - progressBegin;
            position_ = 0;
            handler_ = handler;
        }

        public int GetProgress()
        {
            if(position_ >= count_)
                return progressEnd_;
            // Uses integer math, multiplying before dividing. Count 3 over 0–100 gives 33, then
            // 66, then 100 once position reaches count. A count of zero returns progressEnd_ at
            // once.
            return progressBegin_ + position_ * progressCount_/ count_;
        }

        public int Increment()
        {
            position_++;
            int p = GetProgress();
            // progress_ starts at zero and Initialize does not reset it, so an unchanged value
            // raises no event.
            if(p != progress_)
            {
                progress_ = p;
                if(handler_ != null)
                    handler_(progress_);
            }
            return progress_;
        }


    }
}
