using System;
using System.Collections.Generic;

namespace GartaLin.Services
{
    public static class PoolExtensions
    {
        /// <summary>Убирает из списка первый подходящий объект и отдает его пулу.</summary>
        public static void ReleaseFirst<T>(this PoolService pool, List<T> list, Predicate<T> match) where T : Entity
        {
            var entity = list.Find(match);
            if (entity != null)
            {
                list.Remove(entity);
                pool.Release(entity);
            }
        }
    }
}
