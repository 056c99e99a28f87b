/*
 * Supplies the signature control's clear and title texts, each looked up by Translate under a
 * "Signature." key on every read.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class SignatureStrings(Translations translations) : ISignatureStrings
{
    public string Clear => translations.Translate("Signature.Clear", "Clear");
    public string Title => translations.Translate("Signature.Title", "Signature");
}
