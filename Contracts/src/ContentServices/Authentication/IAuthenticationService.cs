/*
 * Contract for login state: the signed-in user, sign-in by key or PIN, credential and role checks,
 * and logout.
 */
using DomainClasses.Models;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using System.Windows;

namespace Contracts.ContentServices.Authentication;

public interface IAuthenticationService
{
    User CurrentUser { get; }
    bool IsUserAuthenticated();
    void SetUserByKey(string key);
    void SetUserByPin(string pin);
    void Logout();
    string User { get;}

    Task<bool> IsValidUser(string userName, string password);
    bool IsUserAuthorized(string roleName);
}
