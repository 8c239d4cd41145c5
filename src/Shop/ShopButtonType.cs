/*
 * The shop's three button kinds: previous, next and buy.
 */
namespace Game.Infrastructure.Core.Shop
{
    public enum ShopButtonType
    {
        Previous,
        Next,
        Buy
    }
}
