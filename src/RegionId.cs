// The world's regions; the number is saved (CareerData.lastRegion) and each name is a scene name.
public enum RegionId {
	Home = 0
}
