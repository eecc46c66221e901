/*
 * Backs a tag screen that lists, searches, adds, renames and deletes tags and, when opened with a
 * list, tracks which tags are picked. Tags come from ITagRepository. LoadTags and SearchItems
 * rebuild the Tags list, narrow it by the static filter set and sort it by text, then raise
 * RefreshTagsEvent so the view can redraw. Renames and deletions are copied into each favorite's
 * serialized tag list through IFavoriteRepository, and UpdateFavoriteMessage is published for the
 * changed favorites. The filter popup's save turns the checkbox models into the static set and
 * stores the choice in SettingsService.
 */
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace FantasyNameGenerator.Core.ViewModels
{
    /// <summary>
    /// SpecificPrepare takes a List&lt;TagEntity&gt; as the navigation parameter and switches the
    /// screen from managing tags to picking them.
    /// </summary>
    public class TagsViewModel : BaseViewModel<List<TagEntity>>
    {
        /// <summary>
        /// The tags currently shown. LoadTags and SearchItems replace this list as a whole and
        /// never edit it in place.
        /// </summary>
        public List<TagEntity>? Tags { get; set; }
        /// <summary>
        /// This is the same list instance passed to SpecificPrepare, so Add and Remove here change
        /// the caller's list. It is null unless SpecificPrepare set it.
        /// </summary>
        public List<TagEntity>? SelectedTags { get; set; }
        /// <summary>
        /// Raised after Tags is replaced so the view can rebind. It can fire on a worker thread,
        /// because ViewCreated loads the tags inside Task.Run.
        /// </summary>
        public EventHandler? RefreshTagsEvent { get; set; }

        /// <summary>
        /// Checkbox models handed to the filter popup. Their IsChecked values are read on save, and
        /// cancel replaces them with fresh models built from SettingsService.
        /// </summary>
        private List<CheckBoxModel> filters;
        private readonly IFavoriteRepository _favoriteRepository;
        public readonly ITagRepository tagRepository;
        /// <summary>
        /// Static, so the chosen filter survives across instances of this screen. Each instance
        /// starts from the filter saved in SettingsService, which the filter popup writes when it
        /// is confirmed.
        /// </summary>
        private static List<Filter> selectedFilterOptions = new List<Filter>
        {
            Filter.SystemTags,
            Filter.CustomTags
        };
        /// <summary>
        /// True for plain tag management. SpecificPrepare sets it to false when the screen is
        /// opened to pick tags.
        /// </summary>
        public bool IsManageTags { get; set; } = true;

        public TagsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService, ITagRepository tagRepository, IFavoriteRepository favoriteRepository)
            : base(logProvider, navigationService)
        {
            this.tagRepository = tagRepository;
            this._favoriteRepository = favoriteRepository;
            // The checkboxes and the shared filter set are both built from the saved flags. For
            // example, if only IsCustomTagsSelected is true, the set becomes just CustomTags.
            this.filters = GetDefaultFilterOptions();
            selectedFilterOptions = filters.Where(x => x.IsChecked).Select(x => (Filter)x.EnumValue).ToList();
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // The load runs on a worker task and is not awaited, so the view continues at once
            // while the loader shows. LoadTags catches and logs its own errors.
            _ = Task.Run(async () =>
            {
                using (loaderService.Loading("Loading data..."))
                {
                    await LoadTags();
                }
            });
        }
        public override void SpecificPrepare(List<TagEntity> parameter)
        {
            logger.LogTrace(TAG + ".SpecificPrepare");
            SelectedTags = parameter;
            IsManageTags = false;
        }

        //It is easier to search all tags without working with DB and then search them using filter
        public async Task SearchItems(string value)
        {
            logger.LogTrace(TAG + ".SearchItems", value);
            // An empty query keeps every tag. Otherwise the tag text and the query both go through
            // RemovePolishChars before the substring test, so both sides are compared after the
            // same change.
            if (string.IsNullOrEmpty(value))
            {
                Tags = await tagRepository.GetAll();
            }
            else
            {
                var tags = await tagRepository.GetAll();

                Tags = tags
                    .Where(x => x.ToString().RemovePolishChars().Contains(value.RemovePolishChars()))
                    .ToList();
            }
            // The chosen filter and the order of LoadTags hold for the search too.
            Tags = Tags.Where(x => selectedFilterOptions.Contains(x.IsCustomTag ? Filter.CustomTags : Filter.SystemTags)).OrderBy(x => x.ToString()).ToList();
            // This raises the same event as LoadTags, so the view redraws the same way after a
            // search.
            RefreshTagsEvent?.Invoke(this, EventArgs.Empty);
        }

        public void AddNewTag()
        {
            logger.LogTrace(TAG + ".AddNewTag");
            popupService.ShowInputPopup(
                title: "Add new tag",
                hint: "Value",
                buttonAction: async () =>
                {
                    try
                    {
                        // The input is trimmed, then matched exactly against each tag's
                        // ToString(). For example, " Elf " becomes "Elf" and is refused if a tag's
                        // text is "Elf". A value of "elf" still passes, because == compares
                        // strings ordinally.
                        var tag = popupService.InputText_1.Trim();

                        var tags = await tagRepository.GetAll();
                        if (tags.Any(x => x.ToString() == tag))
                        {
                            ShowToast("This tag is already added.", false);
                            return;
                        }

                        var tagEntity = new TagEntity(tag, true);
                        var isSuccess = await tagRepository.Add(tagEntity);

                        // Add reports failure as false rather than throwing. The list is reloaded
                        // only on success.
                        if (isSuccess)
                        {
                            logger.LogTrace("AddNewTag", tag);
                            logger.LogInformation("AddNewTag", tag);
                            await LoadTags();
                        }
                        else
                        {
                            ShowToast("Error", false);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "");
                    }
                },
                inputType: InputType.Text
            );
        }

        public void DeleteTag(TagEntity tag)
        {
            logger.LogTrace(TAG + ".DeleteTag");
            popupService.ShowPopup(
                title: tag.Name,                    
                content: "Are you sure you want to delete?", 
                firstButtonText: "Yes",
                firstButtonAction: async () =>
                {
                    using (loaderService.Loading("Deleting tag..."))
                    {
                        try
                        {
                            await Task.Delay(50);
                            //delete tag
                            var deletedTag = await tagRepository.Get(tag.Id);
                            if (deletedTag != null)
                            {
                                await tagRepository.Delete(tag.Id);
                                // The tag is also dropped from the picked list. The
                                // null-conditional leaves SelectedTags alone when it is null in
                                // manage mode.
                                SelectedTags?.Remove(SelectedTags?.FirstOrDefault(x => x.Id == tag.Id));

                                // Favorites keep their own copy of their tags in SerializedTags.
                                // Each favorite holding this Id gets the tag removed, its JSON
                                // rewritten and saved, and a message published. Other favorites
                                // are left as they are.
                                var favorites = await _favoriteRepository.GetAll();

                                foreach (var favorite in favorites)
                                {
                                    var tags = favorite.Tags;
                                    var tagToRemove = tags?.FirstOrDefault(x => x.Id == tag.Id);

                                    if (tagToRemove != null)
                                    {
                                        tags.Remove(tagToRemove);
                                        favorite.SerializedTags = JsonConvert.SerializeObject(tags);

                                        await _favoriteRepository.Update(favorite);
                                        messenger.Publish(new UpdateFavoriteMessage(this, favorite));
                                    }
                                }

                                // The reload applies the current filter and raises
                                // RefreshTagsEvent, so the deleted tag leaves the view.
                                await LoadTags();
                                ShowToast("The tag has been deleted.", false);
                            }
                            else
                            {
                                ShowToast("Tag not found.", false);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "");
                        }
                    }
                },
                secondButtonText: "No",
                secondButtonAction: () =>
                {
                    return;
                }
            );
        }

        public void EditTag(TagEntity tag)
        {
            logger.LogTrace(TAG + ".EditTag");

            // Only custom tags can be renamed. System tags stop here, before any popup opens.
            if (!tag.IsCustomTag)
            {
                ShowToast("Default tags cannot be edited", false);
                return;
            }

            popupService.ShowInputPopup(
                title: "Edit tag",
                hint: "Value",
                buttonAction: async () => {
                    try
                    {
                        // A name that is unchanged after trimming closes the popup with no work. A
                        // new name equal to any existing tag's text is refused with a toast.
                        if (tag.Name != popupService.InputText_1.Trim())
                        {
                            var tags = await tagRepository.GetAll();

                            if (tags.Any(x => x.ToString() == popupService.InputText_1.Trim()))
                            {
                                ShowToast("This tag is already added.", false);
                            }
                            else
                            {
                                using (loaderService.Loading("Updating tag..."))
                                {
                                    await Task.Delay(50);

                                    // This replaces the closure's tag variable with the stored
                                    // entity, so the lines below change the repository's copy.
                                    tag = await tagRepository.Get(tag.Id);

                                    if (tag != null)
                                    {
                                        tag.Name = popupService.InputText_1.Trim();
                                        await tagRepository.Update(tag);

                                        var favorites = await _favoriteRepository.GetAll();
                                        foreach (var favorite in favorites)
                                        {
                                            // The name is changed inside each favorite's own tag
                                            // copy and the JSON is rewritten. The message below is
                                            // published for every favorite in the loop, whether or
                                            // not it held the tag.
                                            var favoriteTags = favorite.Tags;
                                            var tagToRename = favoriteTags?.FirstOrDefault(x => x.Id == tag.Id);
                                            if (tagToRename != null)
                                            {
                                                tagToRename.Name = tag.Name;
                                                favorite.SerializedTags = JsonConvert.SerializeObject(favoriteTags);
                                                await _favoriteRepository.Update(favorite);
                                            }
                                            messenger.Publish(new UpdateFavoriteMessage(this, favorite));
                                        }

                                        // The reload picks up the new name, and the list is sorted
                                        // again by text.
                                        await LoadTags();
                                    }
                                    else
                                    {
                                        ShowToast("Tag not found.", false);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "");
                    }
                },
                inputType: InputType.Text,
                inputText: tag.Name
            );
        }

        /// <summary>
        /// Adds the stored tag when isSelected is true. Otherwise, or when the Id is not found, it
        /// removes the entry with that Id. It expects SelectedTags to be set; if it is null, an
        /// exception is thrown and the catch only logs it.
        /// </summary>
        public async Task ChangeTagSelection(Guid tagId, bool isSelected)
        {
            logger.LogTrace(TAG + ".ChangeTagSelection");
            try
            {
                var tag = await tagRepository.Get(tagId);
                if (tag != null && isSelected)
                {
                    SelectedTags.Add(tag);
                }
                else
                {
                    SelectedTags.Remove(SelectedTags.FirstOrDefault(x => x.Id == tagId));
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        public void ShowFilterOptions()
        {
            logger.LogTrace(TAG + ".ShowFilterOptions");
            popupService.ShowCheckBoxPopup(
                "Filter tags",
                filters,
                actionSave: async () =>
                {
                    // On save, the ticked boxes become the shared set and both flags are stored,
                    // so later instances and GetDefaultFilterOptions start from this choice.
                    selectedFilterOptions = filters.Where(x => x.IsChecked).Select(x => (Filter)x.EnumValue).ToList();

                    SettingsService.IsSystemTagsSelected = selectedFilterOptions.Contains(Filter.SystemTags);
                    SettingsService.IsCustomTagsSelected = selectedFilterOptions.Contains(Filter.CustomTags);

                    await LoadTags();
                },
                actionCancel: () =>
                {
                    // On cancel, the boxes are rebuilt from the saved flags and the popup's ticks
                    // are discarded. The shared set is left unchanged.
                    filters = GetDefaultFilterOptions();
                }
            );
        }

        private async Task LoadTags()
        {
            logger.LogTrace(TAG + ".LoadTags");
            try
            {
                var tags = await tagRepository.GetAll();
                // Each unticked category is removed in turn. If neither box is ticked, both passes
                // run and the list ends up empty.
                if (!selectedFilterOptions.Contains(Filter.SystemTags))
                {
                    tags = tags.Where(x => x.IsCustomTag).ToList();
                }
                if (!selectedFilterOptions.Contains(Filter.CustomTags))
                {
                    tags = tags.Where(x => !x.IsCustomTag).ToList();
                }

                // Sorted by ToString(), the same key that SearchItems sorts and matches on.
                Tags = tags.OrderBy(x => x.ToString()).ToList();

                RefreshTagsEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        /// <summary>
        /// The initial tick state comes from SettingsService. EnumValue holds the Filter value cast
        /// to int, and the save action casts it back.
        /// </summary>
        private List<CheckBoxModel> GetDefaultFilterOptions()
        {
            return new List<CheckBoxModel>
            {
                new CheckBoxModel("System tags", (int)Filter.SystemTags, SettingsService.IsSystemTagsSelected),
                new CheckBoxModel("Custom tags", (int)Filter.CustomTags, SettingsService.IsCustomTagsSelected),
            };
        }
    }
}
