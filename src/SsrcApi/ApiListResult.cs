/*
 * Successful API result that carries a typed ApiList of parsed items.
 */
using System.Collections.Generic;

namespace Vitesse.SsrcApi
{
    class ApiListResult<TItem>: ApiResult
    {
        public ApiList<TItem> List { get; private set; }

        public ApiListResult(ApiList<TItem> list)
        {
            List = list;
        }
    }
}
