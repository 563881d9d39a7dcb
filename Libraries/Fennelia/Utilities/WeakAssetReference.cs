/*
 * Holds an asset behind IRefCountedAsset without counting references.
 */
namespace Fennelia.Utilities
{
    public interface IRefCountedAsset<T>
    {
        T Asset { get; }
    }

    public class WeakAssetReference<T> : IRefCountedAsset<T>
    {
        public WeakAssetReference(T asset)
        {
            Asset = asset;
        }

        public T Asset { get; }
    }
}
