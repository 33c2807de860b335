<?xml version="1.0" encoding="utf-8"?>
<!-- Placeholder: the report transform (report XML to HTML) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />
  <xsl:param name="path" />
  <xsl:template match="/">
    <html>
      <body>
        <h2>Antenna Sharing Hub Report</h2>
        <pre><xsl:value-of select="." /></pre>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
