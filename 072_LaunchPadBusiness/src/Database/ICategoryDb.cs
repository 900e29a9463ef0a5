/*
 * Declares category reads by key or in full, plus lookups in both directions between categories
 * and integer content keys.
 */
using System.Collections.Generic;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    public interface ICategoryDb
    {
        Category GetCategoryById(int categoryId);
        List<Category> GetAllCategories();
        List<int> GetContentIdnsByCategory(Category category);
        List<Category> GetCategoriesByContent(List<int> contentIdns);
    }
}
