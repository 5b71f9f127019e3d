using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Обратный отсчет по игровому времени. Tick() возвращает true, когда время вышло.
    /// repeatCount - сколько раз таймер запускается заново (-1 - бесконечно);
    /// когда повторы кончились, время так и остается вышедшим до Restart.
    /// </summary>
    public class Timer
    {
        private float timeout;
        private float rest;
        private int repeatCount;
        private int fired;

        public Timer(float timeout, int repeatCount = 1)
        {
            this.repeatCount = repeatCount;
            Restart(timeout);
        }

        public void Restart(float timeout)
        {
            this.timeout = timeout;
            rest = timeout;
            fired = 0;
        }

        public bool Tick()
        {
            return Tick(Time.deltaTime);
        }

        public bool Tick(float deltaTime)
        {
            if (repeatCount >= 0 && fired >= repeatCount)
            {
                return true;
            }
            rest -= deltaTime;
            if (rest > 0f)
            {
                return false;
            }
            fired++;
            if (repeatCount < 0 || fired < repeatCount)
            {
                rest += timeout;
            }
            return true;
        }

        public void Append(float time)
        {
            rest += time;
        }

        public float GetRest()
        {
            return Mathf.Max(rest, 0f);
        }

        public float Progress()
        {
            return timeout > 0f ? Mathf.Clamp01(1f - rest / timeout) : 1f;
        }
    }
}
