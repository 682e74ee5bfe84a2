/*
 * Checks the silent SQL Server setup command line that SQLServerProcessStarter builds. The
 * processor is fixed to 64-bit so the expected path does not depend on the machine.
 */
using PAD.Install;
using Xunit;

namespace PAD.Install.Tests
{
    public class SQLServerProcessStarterTests
    {
        [Fact]
        public void SilentSetupCommandLineAcceptsTheLicenseTermsAndNamesTheInstance()
        {
            var starter = new SQLServerProcessStarter("Install", "ZENVETO_TORRERIO", "SQL", "TorrerioWinAdmin", "svc", "sa", null);
            starter.CurrentProcessor = ProcessorType.BIT64;

            // The command line ends with a space after its last switch.
            Assert.Equal(@"64BIT\setup.exe /q /ENU /IACCEPTSQLSERVERLICENSETERMS /ACTION=Install /INSTANCENAME=ZENVETO_TORRERIO "
                + "/FEATURES=SQL /SQLCOLLATION=SQL_Latin1_General_CP1_CI_AS /SQLSVCACCOUNT=TorrerioWinAdmin /SQLSVCPASSWORD=svc "
                + "/SAPWD=sa /SECURITYMODE=SQL /TCPENABLED=1 ", starter.GetFullPath());
        }
    }
}
