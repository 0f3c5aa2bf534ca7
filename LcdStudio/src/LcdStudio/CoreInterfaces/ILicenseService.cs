/*
 * Read-only view of a license: Load takes a file name and returns a bool, while the properties
 * report load and verification status, holder email, license type, identifiers, expiry and role
 * flags.
 */
using System;

namespace LcdStudio.CoreInterfaces
{
  public interface ILicenseService
  {
    bool Verified               {get;}
    bool Loaded                 {get;}
    string Email                {get;}
    LicenseType LicenseType     {get;}
    string LicenseId            {get;}
    bool Translator             {get;}
    bool Expired                {get;}
    DateTime ExpireDate         {get;}
    bool Developer              {get;}
    string InstallationId       {get;}
    bool Load(string filename);
  }
}
