/*
 * Sorts device brand names so that a small set of preferred brands comes first, with each group
 * ordered alphabetically ignoring case. The preferred names are looked up once, in the static
 * constructor, from the device type registrar by fixed type uids. The registrar must therefore
 * already hold those types when the comparer is first used.
 */
using Gardalor.IpDevices.Registration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Configurator
{
    internal class BrandNameComparer : IComparer<string>
    {
        private static readonly List<string> TopBrandNames;

        static BrandNameComparer()
        {
            TopBrandNames = GetTopBrands();
        }

        /// <summary>
        /// Вычисление марок, которые заносятся в начало списка
        /// </summary>
        private static List<string> GetTopBrands()
        {
            // Uids missing from the registrar are skipped, so the result may hold fewer than four
            // names.
            var topBrandUids = new List<Guid>()
            {
                DevTypeUids.ORW.UidFirst,
                DevTypeUids.Acusense.Uid,
                DevTypeUids.IpCameraTopLevel.Uid,
                DevTypeUids.ACTi.UidLast
            };
            var result = new List<string>();
            var devTypeRegInfos = DevTypesRegistrarSE.GetInstance().DevTypeRegInfos;
            foreach (var topBrandUid in topBrandUids)
            {
                if (devTypeRegInfos.ContainsKey(topBrandUid))
                {
                    result.Add(devTypeRegInfos[topBrandUid].DevTypeBrandName);
                }
            }
            return result;
        }

        /// <summary>
        /// Preferred names sort among themselves alphabetically, not in list order, and always
        /// ahead of the rest; for example, with only Z preferred, Compare("A", "Z") returns 1 even
        /// though A is alphabetically first.
        /// </summary>
        public int Compare(string brandName1, string brandName2)
        {
            if(brandName1 == brandName2)
            {
                return 0;
            }
            if(TopBrandNames.Contains(brandName1) && TopBrandNames.Contains(brandName2))
            {
                return String.Compare(brandName1, brandName2, StringComparison.InvariantCultureIgnoreCase);
            }
            if(TopBrandNames.Contains(brandName1))
            {
                return -1;
            }
            if(TopBrandNames.Contains(brandName2))
            {
                return 1;
            }
            return String.Compare(brandName1, brandName2, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
