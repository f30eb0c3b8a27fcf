/// <summary>
/// Holds dynamic mountains; a mountain reports here when it is cleared.
/// </summary>
public interface MountainContainer {
	void handleMountainRemoved(DynamicMountain mountain);
}
