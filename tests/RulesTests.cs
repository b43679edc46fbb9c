/*
 * SetModifier replaces an entry of the same name and AddModifier adds to it; result sums all
 * names, here 1 plus -2 gives -1.
 */
using Xunit;

public class RulesTests {

	[Fact]
	public void DrmSetModifierReplacesWhereAddModifierStacks() {
		DRM drm = new DRM();
		drm.SetModifier(new DRModifier(2, "hindrance"));
		drm.SetModifier(new DRModifier(1, "hindrance"));
		Assert.Equal(1, drm.GetModifier("hindrance"));
		drm.AddModifier(new DRModifier(-1, "leader"));
		drm.AddModifier(new DRModifier(-1, "leader"));
		Assert.Equal(-2, drm.GetModifier("leader"));
		Assert.Equal(-1, drm.result);
	}
}
