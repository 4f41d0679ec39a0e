<?xml version="1.0" encoding="utf-8"?>
<!-- Section tree: each SECTION of a search output becomes a TreeNode (NodeData = SECTIONID) holding the TreeNodes of
     its SECTION_SUBSECTION sections, in the order the search output gives. IsRootSectionTree 1: the sections of the
     first SECTIONCOLLECTION are the top nodes; 0: their sub-sections are. Node text and tooltip from the configured
     data columns (through the TreeFacade extension object), else NAME; the asset count is added on request. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:tf="urn:Welbeza-CommonFacade" exclude-result-prefixes="tf">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
  <xsl:param name="ShowSectionAssetCount" select="'false'"/>
  <xsl:param name="TextDataColumnVaule" select="''"/>
  <xsl:param name="TooltipDataColumnValue" select="''"/>
  <xsl:param name="IsRootSectionTree" select="'1'"/>
  <xsl:variable name="Fields" select="(//AdditionalFieldInformation)[1]"/>

  <xsl:template match="/">
    <TreeNodes>
      <xsl:choose>
        <xsl:when test="$IsRootSectionTree = '1'">
          <xsl:apply-templates select="(//SECTIONCOLLECTION)[1]/SECTION"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:apply-templates select="(//SECTIONCOLLECTION)[1]/SECTION/SECTION_SUBSECTION/SECTION"/>
        </xsl:otherwise>
      </xsl:choose>
    </TreeNodes>
  </xsl:template>

  <xsl:template match="SECTION">
    <xsl:variable name="Formatted">
      <xsl:if test="$TextDataColumnVaule != ''">
        <xsl:value-of select="tf:FormatDataColumn($TextDataColumnVaule, $Fields, .)"/>
      </xsl:if>
    </xsl:variable>
    <xsl:variable name="Text">
      <xsl:choose>
        <xsl:when test="string($Formatted) != ''"><xsl:value-of select="$Formatted"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="NAME"/></xsl:otherwise>
      </xsl:choose>
      <xsl:if test="$ShowSectionAssetCount = 'true'">
        <xsl:value-of select="concat(' (', count(SECTION_DIGITALASSET/DIGITALASSET), ')')"/>
      </xsl:if>
    </xsl:variable>
    <xsl:variable name="ToolTip">
      <xsl:if test="$TooltipDataColumnValue != ''">
        <xsl:value-of select="tf:FormatDataColumn($TooltipDataColumnValue, $Fields, .)"/>
      </xsl:if>
    </xsl:variable>
    <TreeNode NodeData="{SECTIONID}" Text="{$Text}" SECTIONNAME="{NAME}" SORTORDER="{SORTORDER}" PATH="{PATH}">
      <xsl:attribute name="ToolTip">
        <xsl:choose>
          <xsl:when test="string($ToolTip) != ''"><xsl:value-of select="$ToolTip"/></xsl:when>
          <xsl:otherwise><xsl:value-of select="$Text"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:apply-templates select="SECTION_SUBSECTION/SECTION"/>
    </TreeNode>
  </xsl:template>
</xsl:stylesheet>
