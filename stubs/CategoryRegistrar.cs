// Stand-in of the operating system's component-category manager, which this machine lacks (no COM
// under Mono). The process-wide table maps a category id to the class ids registered under it;
// the example host reads it to find the plug-in class.
using System;
using System.Collections.Generic;

namespace CategoryRegistrar
{
	public interface ICatRegister
	{
		void RegisterClassImplCategories(ref Guid clsid, int count, Guid[] categories);
		void UnRegisterClassImplCategories(ref Guid clsid, int count, Guid[] categories);
	}
}

public class StdComponentCategoriesMgr : CategoryRegistrar.ICatRegister
{
	public static readonly Dictionary<Guid, List<Guid>> Categories = new Dictionary<Guid, List<Guid>>();

	public void RegisterClassImplCategories(ref Guid clsid, int count, Guid[] categories)
	{
		for (int i = 0; i < count; i++)
		{
			List<Guid> classes;
			if (!Categories.TryGetValue(categories[i], out classes))
				Categories[categories[i]] = classes = new List<Guid>();
			if (!classes.Contains(clsid))
				classes.Add(clsid);
		}
	}

	public void UnRegisterClassImplCategories(ref Guid clsid, int count, Guid[] categories)
	{
		for (int i = 0; i < count; i++)
		{
			List<Guid> classes;
			if (Categories.TryGetValue(categories[i], out classes))
				classes.Remove(clsid);
		}
	}
}
