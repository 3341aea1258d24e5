/*
 * Generic holder whose value is read, written and conditionally swapped while holding xEntity.Lock
 * on the holder, with Unlock in finally so it runs on every exit. EqualChange and UnequalChange
 * compare and assign inside one locked section, so no other locked access can come between the
 * test and the write.
 */
using System;

namespace AlsaVik
{
    public class xSyncObject<TValue>
    {
        private TValue mValue;

        public xSyncObject(TValue Value)
        {
            // Goes through the Value setter, so even the first assignment takes the lock.
            this.Value = Value;
        }

        public TValue Value
        {
            get
            {
                xEntity.Lock(this);

                try
                {
                    return mValue;
                }
                finally
                {
                    xEntity.Unlock(this);
                }
            }
            set
            {
                xEntity.Lock(this);

                try
                {
                    mValue = value;
                }
                finally
                {
                    xEntity.Unlock(this);
                }
            }
        }

        public static implicit operator TValue(xSyncObject<TValue> o)
        {
            return o.Value;
        }

        public bool EqualChange(TValue CompValue, TValue ChangeValue)
        {
            xEntity.Lock(this);

            try
            {
                // Equals is called on CompValue, so a null CompValue of a reference type throws
                // instead of comparing.
                if (CompValue.Equals(mValue))
                {
                    mValue = ChangeValue;
                    return true;
                }

                return false;
            }
            finally
            {
                xEntity.Unlock(this);
            }
        }

        public bool UnequalChange(TValue CompValue, TValue ChangeValue)
        {
            xEntity.Lock(this);

            try
            {
                if (!CompValue.Equals(mValue))
                {
                    mValue = ChangeValue;
                    return true;
                }

                return false;
            }
            finally
            {
                xEntity.Unlock(this);
            }
        }
    }
}
