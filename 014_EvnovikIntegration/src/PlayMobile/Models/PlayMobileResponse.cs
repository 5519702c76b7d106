/*
 * Outcome of an SMS send; the static Success property builds a new success instance on each read.
 */
namespace Evnovik.Integration.PlayMobile.Models;

public class PlayMobileResponse
{
    public static PlayMobileResponse Success => new()
    {
        IsSuccess = true,
    };

    public bool IsSuccess { get; set; }
    public string? ErrorMessage { get; set; }
}
