/*
 * Chooses a recycler row layout for each result item. GetItemViewType returns 2 for place results,
 * 1 for other results and 3 for ad items. GetItemLayoutId turns those codes into the wide, small
 * and ad layouts.
 */
using FantasyNameGenerator.Models;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace FantasyNameGenerator.Droid;

public class ResultTemplateSelector : IMvxTemplateSelector
{
    public int ItemTemplateId { get; set; }

    public int GetItemViewType(object item)
    {
        if (item is ResultModel resultModel)
        {
            return resultModel.IsPlace ? 2 : 1;
        }
    
        // Any other item gets -1, which GetItemLayoutId answers with ItemTemplateId.
        return item is ResultAdModel ? 3 : -1;
    }

    public int GetItemLayoutId(int viewType)
    {
        const int templateSmall = Resource.Layout.item_result_template_small_1;
        const int templateWide = Resource.Layout.item_result_template_wide_1;
        const int templateAd = Resource.Layout.item_result_template_ad_1;

        switch (viewType)
        {
            case 1:
                return templateSmall;
            case 2:
                return templateWide;
            case 3:
                return templateAd;
        }

        return ItemTemplateId;
    }
}
