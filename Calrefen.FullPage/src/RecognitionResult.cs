/*
 * Integer outcome codes for a document recognition pass; NoDoc and FailedRecognition share the
 * value 1.
 */
namespace Calrefen.FullPage
{
    internal enum RecognitionResult
    {
        NoErr = 0,
        FailedRecognition = 1,
        NoDoc = 1,
        DocWithoutMrz = 2,
        DocRotation = 3,
        GoodRecognition = 4,
        ToManyRejections = 5,
        DocLayoutNotOK = 6,
        UnknownError = 99
    }
}
