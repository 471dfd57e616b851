/*
 * Keeps theme records consistent across creation and saving, and keeps the stored theme flags and
 * the themes cache in step with them. OnCreating fills a new theme's styling from the repository's
 * default theme. OnSaving forces IsAvailable when IsActiveForNewLook is set, and does so before
 * the base hook. OnSaved then passes the active, new-look and fallback flags to the theme
 * repository, runs the base hook and resets the themes cache for that theme. The base class also
 * notifies solution-builder change observers when a theme is added, modified or removed.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Auth.Contracts.Config;


namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// The model behavior for <see cref="ThemeRecord"/>.
    /// </summary>
    public class ThemeBehavior : CommonSolutionBuilderBehavior<ThemeRecord>
    {
        /// <summary>
        /// Holds the same resolver that the base stores in DependencyResolver. The base constructor
        /// runs Guard.NullArgument first, so a null resolver throws before this field is assigned.
        /// </summary>
        private readonly IDependencyResolver dependencyResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeBehavior"/> class.
        /// </summary>
        /// <param name="dependencyResolver">The dependency resolver.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dependencyResolver"/> is <see langword="null"/>.</exception>
        public ThemeBehavior(IDependencyResolver dependencyResolver)
            : base(dependencyResolver)
        {
            this.dependencyResolver = dependencyResolver;
        }

        /// <summary>
        /// Checks that the IsAvailable field is set for the NewLook theme to true
        /// </summary>
        /// <param name="dbRecord">The item being created.</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnSaving(ThemeRecord dbRecord, BehaviorActionContext context)
        {
            // Runs before base.OnSaving, so the forced IsAvailable value is part of what the base
            // processes. A theme marked for the new look therefore can never be saved as
            // unavailable.
            if (dbRecord.ThemeFragment.IsActiveForNewLook)
            {
                dbRecord.ThemeFragment.IsAvailable = true;
            }

            // The base hook runs only after IsAvailable has been adjusted.
            base.OnSaving(dbRecord, context);
        }

        /// <summary>
        /// Updates the active and fallback themes and resets the themes cache.
        /// </summary>
        /// <param name="dbRecord">The item being saved.</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnSaved(ThemeRecord dbRecord, BehaviorActionContext context)
        {
            // The repository is resolved on every save, even when none of the three flags is set.
            var themeRepository = this.dependencyResolver.Get<IThemeRepository>();
            var themeId = dbRecord.ThemeFragment.Id;

            // The three flags are checked independently. A theme with both IsActive and
            // IsActiveForNewLook makes two SetActive calls: false for IsActive first, then true
            // for IsActiveForNewLook.
            if (dbRecord.ThemeFragment.IsActive)
            {
                themeRepository.SetActive(themeId, false);
            }

            if (dbRecord.ThemeFragment.IsActiveForNewLook)
            {
                themeRepository.SetActive(themeId, true);
            }

            // Flags are only ever passed on when set; a cleared flag makes no repository call, so
            // saving with IsFallback false leaves the repository's fallback unchanged.
            if (dbRecord.ThemeFragment.IsFallback)
            {
                themeRepository.SetFallback(themeId);
            }

            // The base hook runs after the repository updates and before the cache reset.
            base.OnSaved(dbRecord, context);

            // Runs on every save regardless of flags, and last, so the reset comes after all
            // repository changes for this theme.
            this.dependencyResolver.Get<IUuxConfigManager>().ResetThemesCache(themeId);
        }

        /// <summary>
        /// Default Theme fragment is assigned to custom theme
        /// </summary>
        /// <param name="item">Theme record</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnCreating(ThemeRecord item, BehaviorActionContext context)
        {
            // The base hook runs first; every assignment below then overwrites what the new item
            // held for that field.
            base.OnCreating(item, context);

            // The default theme is fetched on every creation. Only styling fields are copied; the
            // flags IsActive, IsActiveForNewLook, IsFallback and IsAvailable keep the new item's
            // values.
            ThemeFragment defaultThemeFragment = this.dependencyResolver.Get<IThemeRepository>().GetDefaultTheme().ThemeFragment;

            item.ThemeFragment.HeaderColor = defaultThemeFragment.HeaderColor;
            item.ThemeFragment.Logo = defaultThemeFragment.Logo;
            item.ThemeFragment.ActionButtonColor = defaultThemeFragment.ActionButtonColor;
            item.ThemeFragment.ButtonColor = defaultThemeFragment.ButtonColor;
            item.ThemeFragment.HeaderIconColor = defaultThemeFragment.HeaderIconColor;
            item.ThemeFragment.BodyIconColor = defaultThemeFragment.BodyIconColor;
            item.ThemeFragment.BodyTextColor = defaultThemeFragment.BodyTextColor;
            item.ThemeFragment.ContentIconColor = defaultThemeFragment.ContentIconColor;
            item.ThemeFragment.ContentTextColor = defaultThemeFragment.ContentTextColor;
            item.ThemeFragment.ActiveColor = defaultThemeFragment.ActiveColor;
            item.ThemeFragment.BaseLayoutColor = defaultThemeFragment.BaseLayoutColor;
            item.ThemeFragment.HeaderBackgroundColor = defaultThemeFragment.HeaderBackgroundColor;
            item.ThemeFragment.BodyBackgroundColor = defaultThemeFragment.BodyBackgroundColor;
            item.ThemeFragment.ContentBackgroundColor = defaultThemeFragment.ContentBackgroundColor;
            item.ThemeFragment.SuccessColor = defaultThemeFragment.SuccessColor;
            item.ThemeFragment.WarningColor = defaultThemeFragment.WarningColor;
            item.ThemeFragment.InfoColor = defaultThemeFragment.InfoColor;
            item.ThemeFragment.ErrorColor = defaultThemeFragment.ErrorColor;
            item.ThemeFragment.DefaultFontColor = defaultThemeFragment.DefaultFontColor;
            // Baseline, BaseFontSize and ScaleFactor are copied as they are, so sizing starts out
            // identical to the default theme.
            item.ThemeFragment.Baseline = defaultThemeFragment.Baseline;
            item.ThemeFragment.BaseFontSize = defaultThemeFragment.BaseFontSize;
            item.ThemeFragment.ScaleFactor = defaultThemeFragment.ScaleFactor;
            item.ThemeFragment.HeaderTextColor = defaultThemeFragment.HeaderTextColor;
            // All twelve palette slots, PaletteColor1 to PaletteColor12, are copied one by one.
            item.ThemeFragment.PaletteColor1 = defaultThemeFragment.PaletteColor1;
            item.ThemeFragment.PaletteColor2 = defaultThemeFragment.PaletteColor2;
            item.ThemeFragment.PaletteColor3 = defaultThemeFragment.PaletteColor3;
            item.ThemeFragment.PaletteColor4 = defaultThemeFragment.PaletteColor4;
            item.ThemeFragment.PaletteColor5 = defaultThemeFragment.PaletteColor5;
            item.ThemeFragment.PaletteColor6 = defaultThemeFragment.PaletteColor6;
            item.ThemeFragment.PaletteColor7 = defaultThemeFragment.PaletteColor7;
            item.ThemeFragment.PaletteColor8 = defaultThemeFragment.PaletteColor8;
            item.ThemeFragment.PaletteColor9 = defaultThemeFragment.PaletteColor9;
            item.ThemeFragment.PaletteColor10 = defaultThemeFragment.PaletteColor10;
            item.ThemeFragment.PaletteColor11 = defaultThemeFragment.PaletteColor11;
            item.ThemeFragment.PaletteColor12 = defaultThemeFragment.PaletteColor12;
            item.ThemeFragment.UnifiedSearchBgColor = defaultThemeFragment.UnifiedSearchBgColor;
            // IconSet is the last field copied; any styling field not listed here keeps the new
            // item's own value.
            item.ThemeFragment.IconSet = defaultThemeFragment.IconSet;
        }
    }
}
