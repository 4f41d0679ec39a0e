<?xml version="1.0" encoding="utf-8"?>
<!-- Renders the error of a web-service invocation (DAMWebServiceHandler.PrepareErrorXML) as an HTML fragment. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:template match="/ERROR">
    <div class="ErrorText">
      <b><xsl:value-of select="normalize-space(MESSAGELABEL)"/>: </b><xsl:value-of select="normalize-space(ERRORMESSAGE)"/>
      <xsl:if test="normalize-space(ERRORDETAILS) != ''">
        <br/><b><xsl:value-of select="normalize-space(ERRORDETAILSLABLE)"/>: </b><xsl:value-of select="normalize-space(ERRORDETAILS)"/>
      </xsl:if>
    </div>
  </xsl:template>
</xsl:stylesheet>
