/*
 * Delegate type that answers an infinite-scrolling items request with an optional sequence of
 * items.
 */
using ElbeRix.Framework.Util;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Components;

public delegate Task<IMaybe<IEnumerable<T>>> ItemsProviderRequestDelegate<T>(InfiniteScrollingItemsProviderRequest context);
