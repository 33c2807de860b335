<?xml version="1.0" encoding="utf-8"?>
<!-- Properties.Resources.ASH_ReportTransform1: turns the ASH_Report XML built by ASH_ReportXMLDcoument
     into the HTML site report that is converted to PDF. Parameter "path": the report folder. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>
  <xsl:param name="path"/>

  <xsl:template match="/ASH_Report">
    <html>
      <head>
        <title>Antenna Sharing Hub (ASH) Site Report</title>
        <style>
          body { font-family: Calibri, Arial, sans-serif; font-size: 11pt; }
          table { border-collapse: collapse; margin-bottom: 10px; }
          th, td { border: 1px solid #808080; padding: 2px 6px; text-align: left; }
          th { background-color: #E6E6FA; }
        </style>
      </head>
      <body>
        <h1>Antenna Sharing Hub (ASH) Site Report</h1>
        <xsl:apply-templates select="ASH_Information"/>
        <xsl:apply-templates select="ASH_AntennaConfigInfo/AntennaModel"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="ASH_Information">
    <h2>Antenna Sharing Hub Information</h2>
    <table>
      <tr><th>ASH ID</th><td><xsl:value-of select="ASH_ID"/></td></tr>
      <tr><th>Product Number</th><td><xsl:value-of select="ASH_ProdNum"/></td></tr>
      <tr><th>Serial Number</th><td><xsl:value-of select="ASH_SerialNum"/></td></tr>
      <tr><th>Hardware Version</th><td><xsl:value-of select="ASH_HardwareVer"/></td></tr>
      <tr><th>Software Version</th><td><xsl:value-of select="ASH_SoftwareVer"/></td></tr>
      <tr><th>Configured Antenna Models</th><td><xsl:value-of select="ASH_ConfigModels"/></td></tr>
      <tr><th>Connected Antenna Models</th><td><xsl:value-of select="ASH_ConnectModels"/></td></tr>
    </table>
    <table>
      <tr><th>AISG Port</th><xsl:for-each select="ASH_ActiveProtocolModes/*"><th><xsl:value-of select="substring-after(name(), 'AISG_')"/></th></xsl:for-each></tr>
      <tr><th>Active Protocol Mode</th><xsl:for-each select="ASH_ActiveProtocolModes/*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
    </table>
    <table>
      <tr><th>AISG Port</th><xsl:for-each select="ASH_AppendArrayID/*"><th><xsl:value-of select="substring-after(name(), 'AISG_')"/></th></xsl:for-each></tr>
      <tr><th>Append Array ID</th><xsl:for-each select="ASH_AppendArrayID/*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
    </table>
  </xsl:template>

  <xsl:template match="AntennaModel">
    <h2>Antenna Model: <xsl:value-of select="AntennaModelName"/></h2>
    <p>Configuration on ASH: <xsl:value-of select="Config_Available"/> &#160; Connected to ASH: <xsl:value-of select="ConnectedToASH"/></p>
    <xsl:if test="AntennaShareMapping/RET">
      <h3>Antenna Sharing Mapping (F = full access, R = read only)</h3>
      <table>
        <tr><th>RET</th><th>AISG A</th><th>AISG B</th><th>AISG C</th><th>AISG D</th><th>AISG E</th><th>AISG F</th></tr>
        <xsl:for-each select="AntennaShareMapping/RET">
          <tr>
            <td><xsl:value-of select="BAND"/></td>
            <xsl:for-each select="AISG_A|AISG_B|AISG_C|AISG_D|AISG_E|AISG_F"><td><xsl:value-of select="."/></td></xsl:for-each>
          </tr>
        </xsl:for-each>
      </table>
    </xsl:if>
    <xsl:if test="ConnectedRET_Info/ConnectedRET">
      <h3>Connected RETs</h3>
      <table>
        <tr><th>Device ID</th><th>Product Number</th><th>Protocol Mode</th><th>Subunits</th><th>HW Version</th><th>SW Version</th></tr>
        <xsl:for-each select="ConnectedRET_Info/ConnectedRET">
          <tr>
            <td><xsl:value-of select="Device_ID"/></td>
            <td><xsl:value-of select="ProductNum"/></td>
            <td><xsl:value-of select="ProtocolMode"/></td>
            <td><xsl:value-of select="SubUnits"/></td>
            <td><xsl:value-of select="HW_Version"/></td>
            <td><xsl:value-of select="SW_Version"/></td>
          </tr>
        </xsl:for-each>
      </table>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
