/*
 * Read-only view over the plate stencils of a model, enumerable as is and searchable by stencil
 * Id. The indexer first translates a legacy Id through a fixed table to its current Id, then
 * returns the first stencil with that Id or throws. The sequence passed in is stored without
 * copying and is enumerated again on every enumeration and every lookup.
 */
#region Using Directives

using System;
using System.Linq;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;

#endregion

namespace Recar2.Core
{
    /// <summary>Коллекция поддерживаемых типов номерных знаков.</summary>
    public sealed class StencilCollection : IEnumerable<StencilInfo>
    {
        /// <summary>
        /// Maps legacy stencil Ids to current ones; Ids not in the table are looked up unchanged.
        /// </summary>
        private readonly static Dictionary<string, string> _oldStencilsCapability = new Dictionary<string, string>
        {
            { "RU_a888aa88", "RU_N01_a000aa00" },
            { "RU_a888aa188", "RU_N02_a000aa100" },
            { "RU_a888aa788", "RU_N03_a000aa700" },
            { "RU_aa888a88", "RU_N04_aa000a00" },
            { "RU_aa888888", "RU_N05_aa000000" },
            { "RU_aa88888", "RU_N06_aa00000" },
            { "RU_888aD855", "RU_N07_000aD055" },
            { "RU_888aD855i", "RU_N08_000aD055i" },
            { "RU_888D88855", "RU_N09_000D00055" },
            { "RU_888D88855i", "RU_N10_000D00055i" },
            { "RU_a888855", "RU_N11_a000055" },
            { "RU_a888855i", "RU_N12_a000055i" },
            { "RU_8888aa55", "RU_N13_0000aa55" }
        };

        private readonly IEnumerable<StencilInfo> _stencils;

        internal StencilCollection()
        {
            // The parameterless form gives an empty collection, in which every indexer lookup
            // throws.
            _stencils = Enumerable.Empty<StencilInfo>();
        }

        internal StencilCollection([NotNull] IEnumerable<StencilInfo> stencils)
        {
            Verify.Argument.IsNotNull(stencils, nameof(stencils));

            _stencils = stencils;
        }

        /// <summary>Получение информации о поддерживаемом типе</summary>
        /// <param name="stencilId">Идентификатор номера (трафарета)</param>
        /// <returns>Информация о типе</returns>
        public StencilInfo this[string stencilId]
        {
            [DebuggerStepThrough]
            get
            {
                // A null Id throws ArgumentNullException from the dictionary lookup before the
                // search runs.
                if(_oldStencilsCapability.TryGetValue(stencilId, out var realName))
                    stencilId = realName;

                StencilInfo stencilInfo = _stencils.FirstOrDefault(info => info.Id == stencilId);
                // An unknown Id throws ArgumentException naming the translated Id, not the one
                // passed in.
                if (stencilInfo == null)
                {
                    throw new ArgumentException(string.Format(
                        "Тип номера (шаблон) '{0}' не поддерживается.",
                        stencilId), nameof(stencilId));
                }

                return stencilInfo;
            }
        }

        #region IEnumerable implementation

        [DebuggerStepThrough]
        public IEnumerator<StencilInfo> GetEnumerator()
        {
            return _stencils.GetEnumerator();
        }

        [DebuggerStepThrough]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
