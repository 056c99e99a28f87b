/*
 * Exception with a fixed message reporting that the application has errors.
 */
namespace Client.Core.Error;

public class ApplicationHasErrorsException() : Exception("Application has errors");
