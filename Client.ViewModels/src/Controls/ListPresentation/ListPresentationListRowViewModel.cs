/*
 * An immutable list-presentation row that holds texts, an optional colour, its position, a link
 * flag and optional image sources, and marks itself as a non-category entry. Every property is set
 * once in the constructor and has no setter, so a changed row needs a new instance.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Client.ViewModels.Controls.ListPresentation;

public class ListPresentationListRowViewModel : ListPresentationListItemViewModel
{
    public string LargeText { get; }
    public string SmallText { get; }
    public IMaybe<ColorCode> ItemColorStyle { get; }
    public bool IsFirstItem { get; }
    public ListPresentationPosition Position { get; }
    public bool HasLink { get; }
    public IMaybe<string> UrlSource { get; }
    /// <summary>
    /// Optional function that returns a task for the image stream, so the stream is only produced
    /// when the function is invoked.
    /// </summary>
    public IMaybe<Func<Task<Stream>>> FileSource { get; }
    public bool ContainsImages { get; }

    public ListPresentationListRowViewModel(
        string largeText,
        string smallText,
        IMaybe<ColorCode> itemColorStyle,
        bool isFirstItem,
        ListPresentationPosition position,
        bool hasLink,
        IMaybe<string> urlSource,
        IMaybe<Func<Task<Stream>>> fileSource,
        bool containsImages
    )
    {
        LargeText = largeText;
        SmallText = smallText;
        ItemColorStyle = itemColorStyle;
        IsFirstItem = isFirstItem;
        Position = position;
        HasLink = hasLink;
        UrlSource = urlSource;
        FileSource = fileSource;
        ContainsImages = containsImages;
    }

    /// <summary>
    /// Fixed to false, so this class is the row branch beside the category heading.
    /// </summary>
    public override bool IsCategory => false;
}
