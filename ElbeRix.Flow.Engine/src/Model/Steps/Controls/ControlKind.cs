namespace ElbeRix.Flow.Engine.Model.Steps.Controls;

/// <summary>
/// The kinds of controls a user step shows; from <see cref="Header"/> on they show and take no input.
/// </summary>
public enum ControlKind
{
    TextInput,
    MultiLineTextInput,
    NumericInput,
    CheckBox,
    Binary,
    DatePicker,
    TimePicker,
    Calendar,
    ListSelection,
    MenuSelection,
    ImageSelection,
    Grid,
    Camera,
    FileGallery,
    Signature,
    Gps,
    ExternalApp,
    SubTask,
    Header,
    StaticText,
    Link,
    ImageViewer,
    RecordField,
    ColumnChart,
    ListPresentation,
}
