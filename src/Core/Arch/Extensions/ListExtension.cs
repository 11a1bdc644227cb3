/*
 * Picks random elements from lists. UniqueRando steers away from elements it has already returned
 * often. It keeps use counts in one static record list that is shared by every call, whatever the
 * element type. The first pick is plain random. Later picks go through _seekLeastAccessedValue,
 * and then the chosen element's record is incremented, or a new record is added with a count of 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Arch.Extensions
{
    public static class ListExtension
    {
        public static List<Record> SingleRecordList;

        public static T Rando<T>(this List<T> list) where T : class
        {
            // An empty list yields null. The integer Random.Range excludes its upper bound, so the
            // index stays within 0 to Count - 1.
            if (list.Count == 0) return null;
            return list.ElementAt(Random.Range(0, list.Count));
        }

        public static T UniqueRando<T>(this List<T> list) where T : class
        {
            if (list.Count == 0) return null;

            if (SingleRecordList == null)
                SingleRecordList = new List<Record>();

            T result = SingleRecordList.Count == 0 ? list.Rando() : _seekLeastAccessedValue(list);

            bool existingRecord = false;

            foreach (Record singleRecord in SingleRecordList)
            {
                // Records are matched by reference, because both sides are compared as object.
                if (singleRecord.Object == result)
                {
                    singleRecord.TimesUsed++;
                    existingRecord = true;
                }
            }

            if (!existingRecord)
                SingleRecordList.Add(new Record(result, 1));

            return result;
        }

        /// <summary>
        /// Raises a usage threshold until some element falls below it. Only records whose runtime
        /// type is exactly T count. For example, with counts a=2 and b=1, round 1 excludes both,
        /// and round 2 excludes only a, so b is returned.
        /// </summary>
        static T _seekLeastAccessedValue<T>(List<T> list) where T : class
        {
            List<T> validValues = new List<T>();
            int tolerance = 1;

            while (validValues.Count == 0)
            {
                // Past ten rounds the records are cleared. The next round then excludes nothing,
                // so a non-empty list ends the loop.
                if (tolerance > 10)
                {
                    Debug.Log("Rando tolerance at 10");
                    SingleRecordList = new List<Record>();
                }

                int thisRound = tolerance;
                List<object> usedObjects =
                    SingleRecordList
                        .Where(x => x.TimesUsed >= thisRound)
                        .Where(x => x.Object.GetType() == typeof(T))
                        .Select(x => x.Object).ToList();

                validValues = list.Where(x => !usedObjects.Contains(x)).ToList();
                tolerance++;
            }

            return validValues.Rando();
        }
    }

    public class Record
    {
        public object Object;
        public int TimesUsed;

        public Record(object obj, int timesUsed)
        {
            Object = obj;
            TimesUsed = timesUsed;
        }
    }
}
